/*
 * Checks the string splitter and the encryption wrapper. The assembly attribute turns off xUnit's
 * parallel runs, so test classes that share the registry key, mailbox and server folders cleared
 * by Ui.Reset run one at a time.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using CyberMint.Crypto;
using CyberMint.Logical;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BigMail.Tests
{
	public class RulesTests
	{
		[Fact]
		public void NextSubStringTakesTextUpToDelimiterAndLeavesRest()
		{
			Logic l = new Logic();
			string text = "a;-;b;c";
			// On "a;-;b;c" with ";-;", the text before the delimiter is returned and the delimiter
			// is dropped from what remains.
			Assert.Equal("a", l.nextSubString(ref text, ";-;"));
			Assert.Equal("b;c", text);
			Assert.Equal("b", l.nextSubString(ref text, ";"));
			// With no delimiter left, the whole remainder is returned and the text becomes empty.
			Assert.Equal("c", l.nextSubString(ref text, ";"));
			Assert.Equal("", text);
		}

		[Theory]
		[InlineData("Rijndael")]
		[InlineData("AES 256-bit")]
		[InlineData("DES")]
		[InlineData("TripleDES")]
		[InlineData("RC2")]
		public void CryptoWrapRoundTripsEachAlgorithm(string algorithm)
		{
			CryptoWrap cw = new CryptoWrap();
			byte[] data = Encoding.UTF8.GetBytes("BigMail;localhost/;21;");
			byte[] enc = cw.Encrypt(data, algorithm, "secret");
			Assert.NotEqual(data, enc);
			Assert.Equal(data, cw.Decrypt(enc, algorithm, "secret"));
		}

		[Fact]
		public void CryptoWrapRefusesWrongPassword()
		{
			CryptoWrap cw = new CryptoWrap();
			byte[] enc = cw.Encrypt(Encoding.UTF8.GetBytes("some longer text to encrypt here"), "DES", "right");
			// ThrowsAny accepts any CryptographicException subtype as the refusal.
			Assert.ThrowsAny<CryptographicException>(() => cw.Decrypt(enc, "DES", "wrong"));
		}
	}
}
