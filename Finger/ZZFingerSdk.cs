/*
 * Drives a capacitive fingerprint reader at device index 0 through the native mx libraries. Each
 * capture reads a raw 152x200 image into the shared fingerImageByte buffer and converts it to a
 * Base64 template: login into fingerCode for MatchFingers, enrollment into fingerCode1 to
 * fingerCode3 for MixCollectFingers. isReading brackets each capture so CancelRead only interrupts
 * a read in progress.
 */
namespace Finger
{
	using System;
	using System.Runtime.InteropServices;
	
	public class ZZFingerSdk : FingerSdk
	{
		private const int FINGER_X = 152;
		private const int FINGER_Y = 200;
		/// <summary>
		/// Base64 template length; buffers get one extra byte, 345, matching GetFingerCodeSize.
		/// </summary>
		private const int TZ_SIZE = 344;
		private byte[] fingerCode;
		private byte[] fingerCode1;
		private byte[] fingerCode2;
		private byte[] fingerCode3;
		private int FingerMixState;
		private byte[] lastfingerCode;
		bool isReading;
		[DllImport("mxCapacitiveDriver.dll")]
		public static extern int mxGetImage(int iDeviceIndex, byte[] ptr, int i, int j);
		[DllImport("mxCapacitiveDriver.dll")]
		public static extern int mxSaveBMP(string strFileName, byte[] ptr, int iWidth, int iHeight);
		[DllImport("mxCapacitiveDriver.dll")]
		public static extern int mxGetDeviceVersion(int iDeviceIndex, byte[] szVersion);
		[DllImport("mxFpDll.dll")]
		public static extern uint mxGetTzBase64(byte[] ptr, byte[] pBuf);
		[DllImport("mxFpDll.dll")]
		public static extern int mxGetVersion(byte[] version);
		[DllImport("mxFpDll.dll")]
		public static extern int mxGetMBBase64(byte[] byte1, byte[] byte2, byte[] byte3, byte[] byte4);
		[DllImport("mxFpDll.dll")]
		public static extern int mxFingerMatchBase64(byte[] byte1, byte[] byte2, int level);
		[DllImport("mxCapacitiveDriver.dll")]
		public static extern void mxCancelGetImage(int iDeviceIndex);
		/// <summary>
		/// Overwritten by every capture; after GetFingerForCollect1, imageByte refers to this same
		/// array, so later captures change its contents too.
		/// </summary>
		byte[] fingerImageByte = new byte[FINGER_X * FINGER_Y];
		
		public override bool GetFingerForLogin() {
			try {
				// Set before the blocking read and cleared in finally, whether the read succeeds,
				// fails or throws.
				isReading = true;
				if (mxGetImage(0, fingerImageByte, 0, 1) == 0) {
					fingerCode = new byte[TZ_SIZE + 1];
					// mxGetTzBase64 signals success with 1, while mxGetImage uses 0.
					return (mxGetTzBase64(fingerImageByte, fingerCode) == 1);
				}

				return false;
			} catch (Exception) {
				return false;
			} finally {
				isReading = false;
			}
		}

		public override bool GetFingerForCollect1() {
			try {
				isReading = true;
				if (mxGetImage(0, fingerImageByte, 0, 1) == 0) {
					this.imageByte = fingerImageByte;	
					this.imageByteLen = FINGER_X * FINGER_Y;	
					this.fingerCode1 = new byte[TZ_SIZE + 1];
					return mxGetTzBase64(fingerImageByte, fingerCode1) == 1;
				}

				return false;
			} catch {
				return false;
			} finally {
				isReading = false;
			}
		}

		public override bool GetFingerForCollect2() {
			try {
				isReading = true;
				if (mxGetImage(0, fingerImageByte, 0, 1) == 0) {
					this.fingerCode2 = new byte[TZ_SIZE + 1];
					return mxGetTzBase64(fingerImageByte, fingerCode2) == 1;
				}

				return false;
			} catch {
				return false;
			} finally {
				isReading = false;
			}
		}

		public override bool GetFingerForCollect3() {
			try {
				isReading = true;
				if (mxGetImage(0, fingerImageByte, 0, 1) == 0) {
					this.fingerCode3 = new byte[TZ_SIZE + 1];
					return mxGetTzBase64(fingerImageByte, fingerCode3) == 1;
				}

				return false;
			} catch {
				return false;
			} finally {
				isReading = false;
			}
		}

		/// <summary>
		/// Needs all three collect templates first; any mxGetMBBase64 result of 1 or more counts as
		/// success, and the raw value stays in FingerMixState.
		/// </summary>
		public override bool MixCollectFingers() {

			this.lastfingerCode = new byte[TZ_SIZE + 1];
			if (fingerCode1.Length != 0 && fingerCode2.Length != 0 && fingerCode3.Length != 0) {
				FingerMixState = mxGetMBBase64(fingerCode1, fingerCode2, fingerCode3, lastfingerCode);
				return FingerMixState >= 1;
			}
			return false;
		}

		public override byte[] GetMixedFingerCode() {
			return this.lastfingerCode;
		}

		public override bool MatchFingers(byte[] fingerData) {
			// Compares the given template with the login template at level 3; 0 means a match.
			return mxFingerMatchBase64(fingerData, this.fingerCode, 3) == 0;

		}

		/// <summary>
		/// With no read in progress the native cancel is skipped.
		/// </summary>
		public override void CancelRead() {
			if (isReading)
				mxCancelGetImage(0);
		}

		public override int GetFingerCodeSize() {
			return 345;
		}

		public override bool HasDevice() {
			byte[] SzVersion = new byte[1024];
			// A successful version query on device 0 is taken to mean a reader is attached.
			return mxGetDeviceVersion(0, SzVersion) == 0;
		}

		public override bool SaveBitmap(string imageFile) {

			byte[] imageData = this.fingerImageByte;
			// Saves the raw image the last capture left as a 152x200 bitmap and returns true
			// whatever mxSaveBMP reports.
			mxSaveBMP(imageFile, imageData, FINGER_X, FINGER_Y);
			return true;
		}
	}
}
