/*
 * Sets out the fingerprint reader contract, and every virtual method here returns false, null or
 * zero until a subclass overrides it. Subclasses store a login template for MatchFingers, or three
 * collect templates that MixCollectFingers merges for GetMixedFingerCode.
 */
namespace Finger
{
	public class FingerSdk
	{
		public byte[] imageByte;
		public int imageByteLen;
		
		public virtual bool GetFingerForLogin() 
		{
			return false;
		}
		
		public virtual bool GetFingerForCollect1() 
		{
			return false;
		}
		
		public virtual bool GetFingerForCollect2() 
		{
			return false;
		}
		
		public virtual bool GetFingerForCollect3()
		{
			return false;
		}
		
		public virtual bool MixCollectFingers()
		{
			return false;
		}
		
		public virtual byte[] GetMixedFingerCode()
		{
			return null;
		}
		
		public virtual bool MatchFingers(byte[] fingerData) 
		{
			return false;
		}
		
		public virtual void CancelRead() { }
		
		public virtual bool HasDevice() 
		{
			return false;
		}
		
		public virtual int GetFingerCodeSize()
		{
			return 0;
		}
		
		public virtual bool SaveBitmap(string filePath)
		{
			return false;
		}
	}
}
