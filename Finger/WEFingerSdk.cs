/*
 * Drives a fingerprint reader through the native JZTDevDll library. A login capture polls for a
 * raw image, extracts a template into fingerCode, and writes a bitmap to temp/fingertemp.bmp;
 * MatchFingers compares a given template against that fingerCode. Enrollment stores three
 * templates in fingerCode1 to fingerCode3, which MixCollectFingers merges into lastfingerCode.
 */
namespace Finger
{
	using System;
	using System.Runtime.InteropServices;
	using System.IO;
	
	public class WEFingerSdk : FingerSdk
	{
		private const int FINGER_X = 152;
		private const int FINGER_Y = 200;
		/// <summary>
		/// Template length the native calls produce; buffers are allocated one byte longer, 513,
		/// the value GetFingerCodeSize reports.
		/// </summary>
		private const int TZ_SIZE = 512;
		private byte[] fingerImageByte;
		private byte[] fingerCode;
		private byte[] fingerCode1;
		private byte[] fingerCode2;
		private byte[] fingerCode3;
		private int FingerMixState;
		private byte[] lastfingerCode;
		
		[DllImport("JZTDevDll.dll")]
		public static extern int FPIDevDetect();
		[DllImport("JZTDevDll.dll")]
		public static extern int FPIGetVersion(int iPort, byte[] cpVersion, ref int iVersionLen);
		[DllImport("JZTDevDll.dll")]
		public static extern int FPITemplate(int iPort, byte[] cpTemplate, ref int iLen);
		[DllImport("JZTDevDll.dll")]
		public static extern int FPIFeature(int iPort, byte[] cpTZ, ref int iLen);
		[DllImport("JZTDevDll.dll")]
		public static extern int FPIFeatureWithoutUI(int iPort, byte[] cpTZ, ref int iLen);
		[DllImport("JZTDevDll.dll")]
		public static extern int FPIMatch(
			[MarshalAs(UnmanagedType.LPArray)] byte[] cpMB, 
			[MarshalAs(UnmanagedType.LPArray)] byte[] cpTZ, 
			int iSecurityLevel);
		[DllImport("JZTDevDll.dll")]
		public static extern int FPICheckFinger(int iPort);
		[DllImport("JZTDevDll.dll")]
		public static extern int FPIGetImageData(int iPort, out int iImgWidth, out int iImgHeight, byte[] cpImgBuf);
		[DllImport("JZTDevDll.dll")]
		public static extern int FPIImageData2BmpData(byte[] cpImgBuf, int iImgWidth, int iImgHeight, byte[] cpBmpBuf, out int iBmpLen);

		[DllImport("JZTDevDll.dll")]
		public static extern int FPIExtract(byte[] psImgData, byte[] psTZ, out int lpLength);
		
		[DllImport("JZTDevDll.dll")]
		public static extern int FPIEnroll(byte[] psImgData1, byte[] psImgData2, byte[] psImgData3, byte[] psMB, out int lpLength);
		
		[DllImport("JZTDevDll.dll")]
		public static extern int FPIEnrollX(byte[] psFeature1, byte[] psFeature2, byte[] psFeature3, byte[] psMB, out int lpLength);
		
		
		/// <summary>
		/// Polls FPIGetImageData until it returns 0 or CancelRead clears bRead. bRead is reset
		/// first so an earlier cancel does not end this capture. A cancelled capture still returns
		/// the buffer.
		/// </summary>
		private byte[] GetFingerImageByte(ref int iImgWidth, ref int iImgHeight)
		{
			
			byte[] ss = new byte[FINGER_X * FINGER_Y];
			
			int port = FPIDevDetect();
			int fingerDetection = -1;
			bRead = true;
			while (fingerDetection != 0 && bRead)
			{
				fingerDetection = FPIGetImageData(port, out iImgWidth, out iImgHeight, ss);
			}
			
			return ss;
			
		}
		
		public override bool GetFingerForLogin() {
			try {
				int aa = 0;
				int iImgWidth = 0;
				int iImgHeight = 0;

				byte[] comImgData = GetFingerImageByte(ref iImgWidth, ref iImgHeight);
				
				if (comImgData == null) {
					return false;
				}
				
				int ss;
				byte[] szTz = new byte[TZ_SIZE + 1];

				if (FPIExtract(comImgData, szTz, out ss) != 0) {
					return false;
				}

				// MatchFingers compares against this template.
				this.fingerCode = szTz;
				
				if (this.fingerCode == null) {
					return false;
				}

				// SaveBitmap later writes this same fixed byte count from this buffer.
				fingerImageByte = new byte[31478]; // bmp文件的大小
				if (FPIImageData2BmpData(comImgData, iImgWidth, iImgHeight, fingerImageByte, out aa) != 0) {
					return false;
				}

				if (!Directory.Exists("temp"))
				{
					Directory.CreateDirectory("temp");
				}

				FileStream ifs = new FileStream("temp/fingertemp.bmp", FileMode.OpenOrCreate);
				ifs.Write(fingerImageByte, 0, 31478);
				ifs.Close();
				return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Unlike Collect2 and Collect3, this sample comes from a polled image, so CancelRead can
		/// stop it, and it exposes the bitmap through imageByte.
		/// </summary>
		public override bool GetFingerForCollect1() {
			int aa = 0;
			int iImgWidth = 0;
			int iImgHeight = 0;

			byte[] comImgData = GetFingerImageByte(ref iImgWidth, ref iImgHeight);

			if (comImgData == null) {
				return false;
			}
			
			int ss;
			byte[] szTz = new byte[TZ_SIZE + 1];
			if(FPIExtract(comImgData,szTz,out ss)!=0)
			{
				return false;
			}
			this.fingerCode1 = szTz;

			
			if (this.fingerCode1 == null) {
				return false;
			}

			fingerImageByte = new byte[31478]; // bmp文件的大小
			// A failed bitmap conversion leaves imageByte unchanged, yet the method still returns
			// true because the template succeeded.
			if (FPIImageData2BmpData(comImgData, iImgWidth, iImgHeight, fingerImageByte, out aa) == 0) {
				this.imageByte = fingerImageByte;
				this.imageByteLen = aa;	
			}
			
			return true;
		}

		/// <summary>
		/// The native call captures and extracts in one step, keeps no image, and never consults
		/// bRead.
		/// </summary>
		public override bool GetFingerForCollect2() {
			int ss = 0;
			byte[] szTz = new byte[TZ_SIZE + 1];
			if(FPIFeatureWithoutUI(FPIDevDetect(),szTz,ref ss)==0)
			{
				this.fingerCode2 = szTz;
				return true;
			}
			
			return false;

		}

		public override bool GetFingerForCollect3() {
			int ss = 0;
			byte[] szTz = new byte[TZ_SIZE + 1];
			if(FPIFeatureWithoutUI(FPIDevDetect(),szTz,ref ss)==0)
			{
				this.fingerCode3 = szTz;
				return true;
			}
			
			return false;

		}

		/// <summary>
		/// Reads the three collect templates, so GetFingerForCollect1 to 3 must run first. Success
		/// needs status 0 and exactly 512 output bytes.
		/// </summary>
		public override bool MixCollectFingers() {

			this.lastfingerCode = new byte[TZ_SIZE + 1];
			if (fingerCode1.Length != 0 && fingerCode2.Length != 0 && fingerCode3.Length != 0) {
				int outlen;
				FingerMixState = FPIEnrollX(fingerCode1, fingerCode2, fingerCode3, lastfingerCode, out outlen);
				return FingerMixState == 0 && outlen == TZ_SIZE;
			}
			return false;
		}

		public override byte[] GetMixedFingerCode() {
			return this.lastfingerCode;
		}

		public override bool MatchFingers(byte[] fingerData) {
			try {

				// Templates shorter than 512 bytes are rejected; level 3 is the security level,
				// and 0 from FPIMatch means a match.
				if (fingerData.Length < TZ_SIZE) {
					return false;
				}

				return FPIMatch(fingerData, this.fingerCode, 3) == 0;

			} catch {
				return false;
			}

		}

		bool bRead = true;
		public override void CancelRead() {
			bRead = false;
		}

		public override int GetFingerCodeSize() {
			return 513;
		}

		public override bool HasDevice() {
			// FPIDevDetect returns the port the other calls use; a negative value counts as no
			// reader.
			return FPIDevDetect() >= 0;
		}

		/// <summary>
		/// Writes the bitmap from the last login or first collect capture; FileMode.Create
		/// overwrites an existing file.
		/// </summary>
		public override bool SaveBitmap(string filePath) {
			FileStream fs = new FileStream(filePath, FileMode.Create);
			fs.Write(fingerImageByte, 0, 31478);
			fs.Flush();
			fs.Close();
			fs.Dispose();
			return true;
		}
	}
}
