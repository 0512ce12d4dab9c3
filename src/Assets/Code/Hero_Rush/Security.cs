/*
 * Encrypts text to bytes and back with AES in CBC mode. The key is the SHA-256 hash and the IV is
 * the MD5 hash of one fixed string, so the same text always gives the same bytes, and Decrypt
 * reads what Encrypt wrote.
 */
using System.Security.Cryptography;
using System.Text;

// Encryption of data stored on the device
public class Security {
	private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("HeroRush.Security"));
	private static readonly byte[] IV = MD5.HashData(Encoding.UTF8.GetBytes("HeroRush.Security"));

	public byte[] Encrypt(string text) {
		using (Aes aes = Aes.Create()) {
			aes.Key = Key;
			return aes.EncryptCbc(Encoding.UTF8.GetBytes(text), IV);
		}
	}

	public string Decrypt(byte[] data) {
		using (Aes aes = Aes.Create()) {
			aes.Key = Key;
			return Encoding.UTF8.GetString(aes.DecryptCbc(data, IV));
		}
	}
}
