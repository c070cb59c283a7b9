/*
 * Encrypt and Decrypt both get a configured algorithm from createAlgorithm and push the buffer
 * through transform, so the two directions share one key derivation.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CyberMint.Crypto
{
	/// <summary>
	/// Symmetric encryption of whole buffers with a password. The key and IV are derived from the
	/// password, so the same password and algorithm always decrypt what they encrypted; a wrong
	/// password ends in a CryptographicException.
	/// </summary>
	public class CryptoWrap
	{
		/// <summary>
		/// The salt is fixed, so the same password always yields the same key and IV.
		/// </summary>
		private static readonly byte[] Salt = Encoding.ASCII.GetBytes("BigMailCryptoSalt");

		public byte[] Encrypt(byte[] data, string algorithm, string password)
		{
			using (SymmetricAlgorithm alg = createAlgorithm(algorithm, password))
			{
				return transform(data, alg.CreateEncryptor());
			}
		}

		public byte[] Decrypt(byte[] data, string algorithm, string password)
		{
			using (SymmetricAlgorithm alg = createAlgorithm(algorithm, password))
			{
				return transform(data, alg.CreateDecryptor());
			}
		}

		private byte[] transform(byte[] data, ICryptoTransform transform)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
				{
					cs.Write(data, 0, data.Length);
					// Writes the padded last block; when decrypting, a wrong key usually fails the
					// padding check here.
					cs.FlushFinalBlock();
				}
				return ms.ToArray();
			}
		}

		private SymmetricAlgorithm createAlgorithm(string algorithm, string password)
		{
			SymmetricAlgorithm alg;
			switch (algorithm)
			{
				case "Rijndael":
				// Both names mean Rijndael with a 256-bit key and the default 128-bit block.
				case "AES 256-bit":
					alg = new RijndaelManaged();
					alg.KeySize = 256;
					break;
				case "DES":
					alg = new DESCryptoServiceProvider();
					break;
				case "TripleDES":
					alg = new TripleDESCryptoServiceProvider();
					break;
				case "RC2":
					alg = new RC2CryptoServiceProvider();
					alg.KeySize = 128;
					break;
				default:
					// DownloadAttachment reports this exception as a wrong password.
					throw new CryptographicException("Unknown encryption: " + algorithm);
			}
			Rfc2898DeriveBytes keys = new Rfc2898DeriveBytes(password, Salt, 1000);
			// Key bytes come before IV bytes from one derived stream, so the order matters:
			// TripleDES takes 24 key bytes, then 8 IV bytes.
			alg.Key = keys.GetBytes(alg.KeySize / 8);
			alg.IV = keys.GetBytes(alg.BlockSize / 8);
			alg.Mode = CipherMode.CBC;
			alg.Padding = PaddingMode.PKCS7;
			return alg;
		}
	}
}
