using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using SentApi;

namespace MS.SENT.Gateway
{
	public static class ConfigurationManager
	{
		/// <summary>
		/// Serializes with the runtime type, not T, so members of a derived class are written too;
		/// an existing file is overwritten.
		/// </summary>
		public static void SaveConfig<T>(T config, string path) where T : ConfigurationBase
		{
			XmlSerializer serializer = new XmlSerializer(config.GetType());

			TextWriter textWriter = new StreamWriter(path);
			serializer.Serialize(textWriter, config);
			textWriter.Close();
		}

		/// <summary>
		/// Deserializes as T, so T must be the same concrete type the file was saved as.
		/// </summary>
		public static T LoadConfig<T>(string path) where T : ConfigurationBase
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));

			using TextReader textReader = new StreamReader(path);
			T returnValue = (T)serializer.Deserialize(textReader);
			textReader.Close();
			return returnValue;
		}

		/// <summary>
		/// For callers that know the type only at run time; the cast throws if type does not derive
		/// from ConfigurationBase.
		/// </summary>
		public static ConfigurationBase LoadConfig(Type type, string path)
		{
			XmlSerializer serializer = new XmlSerializer(type);

			using TextReader textReader = new StreamReader(path);
			ConfigurationBase returnValue = (ConfigurationBase)serializer.Deserialize(textReader);
			textReader.Close();
			return returnValue;
		}

		/// <summary>
		/// PKCS7 pads to whole 8-byte blocks: 5 bytes become 8 (12 Base64 characters), and 8 bytes
		/// become 16.
		/// </summary>
		public static string Encrypt(string key, string toEncrypt, bool useHashing)
		{
			byte[] keyArray;

			//Transform string into byte array
			byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

			if (useHashing)
			{
				//if hashing was selected we need to hash our key first
				MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
				// transformed to a byte array
				keyArray = hashMD5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
				hashMD5.Clear();
			}
			else
				keyArray = UTF8Encoding.UTF8.GetBytes(key);

			// Without hashing, the UTF-8 key must be 16 or 24 bytes or setting Key throws; an MD5
			// hash is always 16 bytes.
			TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
			{
				// we have to set the secret key
				Key = keyArray,

				// mode of operation. there are other 4 modes. 
				// We choose ECB(Electronic code Book)
				Mode = CipherMode.ECB,

				// padding mode(if any extra byte added)
				Padding = PaddingMode.PKCS7
			};

			var cTransform = tdes.CreateEncryptor();

			//transform the specified region of bytes array to resultArray
			byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
			tdes.Clear();
			// Convert the encrypted data into a string
			return Convert.ToBase64String(resultArray, 0, resultArray.Length);
		}

		/// <summary>
		/// Needs the same key and useHashing as Encrypt; a wrong key usually fails the padding
		/// check with a CryptographicException.
		/// </summary>
		public static string Decrypt(string key, string cipherString, bool useHashing)
		{
			//get the byte code of the string
			byte[] toDecryptArray = Convert.FromBase64String(cipherString);

			byte[] keyArray;

			if (useHashing)
			{
				//if hashing was selected we need to hash our key first
				MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
				// transformed to a byte array
				keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
				hashmd5.Clear();
			}
			else
			{
				keyArray = UTF8Encoding.UTF8.GetBytes(key);
			}

			TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
			{
				// we have to set the secret key             
				Key = keyArray,

				// mode of operation. there are other 4 modes.
				// We choose ECB(Electronic code Book)
				Mode = CipherMode.ECB,

				// padding mode(if any extra byte added)
				Padding = PaddingMode.PKCS7
			};

			var cTransform = tdes.CreateDecryptor();
			byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
			tdes.Clear();
			//Return the decrypted data as a string
			return UTF8Encoding.UTF8.GetString(resultArray);
		}

	}
}
