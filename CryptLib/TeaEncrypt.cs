/*
 * Encrypts and decrypts text with the TEA block cipher, storing each 64-bit block as eight
 * characters. EncryptString turns the UTF-8 bytes into pairs, places each byte in one 32-bit half
 * of a block, runs code with the key from FormatKey, and writes both halves as four characters
 * each. Decrypt reads eight characters at a time, runs decode and keeps the low byte of each half.
 */
using System;
using System.Text;

namespace CryptLib {

	public class TeaEncrypt {

		private const string _KeyWord="KEYWORD_PLACEHOLDER"; 
		public string KeyWord { get { return _KeyWord; } }

		public string EncryptString(string Data, string Key) {

			if (Data.Length == 0) { return ""; }

			uint[] k = FormatKey(Key);
			// An odd UTF-8 byte count gets a NUL appended so input[i + 1] always exists; for
			// example "abc" becomes four bytes.
			if (Encoding.UTF8.GetByteCount(Data) % 2 != 0) {
				Data = Data + '\0';
			}

			byte[] input = Encoding.UTF8.GetBytes(Data);
			string output = string.Empty;
			uint[] toEncrypt = new uint[2];

			for (int i = 0; i < input.Length; i += 2) {
				toEncrypt[0] = input[i];
				toEncrypt[1] = input[i + 1];
				code(toEncrypt, k);
				output += ConvertUIntToString(toEncrypt[0]) +
						  ConvertUIntToString(toEncrypt[1]);
			}
			return output;
		}

		public string Decrypt(string Data, string Key) {
			if (Data.Length == 0) { return ""; }

			uint[] k = FormatKey(Key);
			int positionOfOutput = 0;
			uint[] toDecrypt = new uint[2];
			// Each eight-character block yields two bytes, so 16 characters decode to 4 bytes.
			byte[] output = new byte[Data.Length / 8 * 2];

			for (int i = 0; i < Data.Length; i += 8) {
				toDecrypt[0] = ConvertStringToUInt(Data.Substring(i, 4));
				toDecrypt[1] = ConvertStringToUInt(Data.Substring(i + 4, 4));
				decode(toDecrypt, k);
				output[positionOfOutput++] = (byte)toDecrypt[0];
				output[positionOfOutput++] = (byte)toDecrypt[1];
			}
			string outputString = Encoding.UTF8.GetString(output, 0,
				output.Length);
			// Drops the NUL that EncryptString appended for odd-length input.
			if (outputString[outputString.Length - 1] == 0) {
				outputString = outputString.Substring(0, outputString.Length - 1);
			}
			return outputString;
		}

		public uint[] FormatKey(string Key) {
			if (Key.Length == 0) {
				throw new System.ArgumentException(
					"Key must be between 1 and 16 characters in length");
			}
			// Short keys are padded with spaces and long ones cut, so "abc" becomes "abc" plus 13
			// spaces, read as four 4-character words.
			Key = Key.PadRight(16, ' ').Substring(0, 16);
			uint[] k = new uint[4];
			int positionOfk = 0;
			for (int i = 0; i < Key.Length; i += 4) {
				k[positionOfk++] = ConvertStringToUInt(Key.Substring(i, 4));
			}
			return k;
		}

		public void code(uint[] v, uint[] k) {
			uint v0 = v[0];
			uint v1 = v[1];
			uint sum = 0;
			uint delta = 0x9E3779B9;
			uint n = 32;
			while (n-- > 0) {
				sum += delta;
				v0 += ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
				v1 += ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
			}
			v[0] = v0;
			v[1] = v1;
		}

		public void decode(uint[] v, uint[] k) {
			uint n = 32;
			uint sum;
			uint v0 = v[0];
			uint v1 = v[1];
			uint delta = 0x9E3779B9;
			// Shifting left by 5 makes sum delta times 32, the value code reaches after its 32
			// rounds, so rounds unwind in reverse.
			sum = delta << 5;
			while (n-- > 0) {
				// v1 is undone before v0 because code updates v0 first in each round.
				v1 -= ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
				v0 -= ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
				sum -= delta;
			}
			v[0] = v0;
			v[1] = v1;
		}

		/// <summary>
		/// Emits the low byte first, so 0x04030201 becomes characters 1, 2, 3, 4;
		/// ConvertStringToUInt reads them back in that order.
		/// </summary>
		private string ConvertUIntToString(uint Input) {
			StringBuilder sb = new StringBuilder();
			sb.Append((char)(Input & 0xff));
			sb.Append((char)((Input >> 8) & 0xff));
			sb.Append((char)((Input >> 16) & 0xff));
			sb.Append((char)((Input >> 24) & 0xff));
			return sb.ToString();
		}

		private uint ConvertStringToUInt(string Input) {
			uint retVal = (uint)Input[0];
			retVal += ((uint)Input[1] << 8);
			retVal += ((uint)Input[2] << 16);
			retVal += ((uint)Input[3] << 24);
			return retVal;
		}
	}
}
