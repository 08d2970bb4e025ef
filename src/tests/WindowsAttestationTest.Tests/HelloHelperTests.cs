/*
 * Tests HelloHelper against the Windows Hello key credential it manages. Each test begins with
 * that key deleted, then checks the status text that SetHelloKeys or DeleteHelloKey returns and
 * what KeyCredentialManager holds afterwards. The first test also checks that the hex after
 * PublicKey:: is an RSA SHA-256 PKCS#1 signature over the key's own public key, and that a second
 * call reopens the key rather than replacing it.
 */
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Windows.Security.Credentials;
using Xunit;

namespace WindowsAttestationTest.Tests
{
    public class HelloHelperTests
    {
        /// <summary>
        /// The tests open the key that HelloHelper creates under this name, so the two names have
        /// to match.
        /// </summary>
        private const string KeyName = "WindowsAttestationTestKey";

        /// <summary>
        /// The result is discarded. With no key present, DeleteHelloKey reports the exception in
        /// its text rather than throwing, as the last test expects. The call blocks because a
        /// constructor cannot await.
        /// </summary>
        public HelloHelperTests()
        {
            // Each test starts from a cleared key.
            HelloHelper.DeleteHelloKey().GetAwaiter().GetResult();
        }

        [Fact]
        public async Task Start_CreatesTheKeyAndSignsItsPublicKey_ThenReopensIt()
        {
            string first = await HelloHelper.SetHelloKeys();
            Assert.Contains("HelloSupported::True", first);
            Assert.Contains("KCM::OpenStatus::NotFound", first);
            Assert.Contains("KCM::OpenFailed::RequestingCreate.", first);
            Assert.Contains("KeyRetrievalStatus::Success", first);
            Assert.Contains("GetAttestationStatus::Success", first);
            Assert.Contains("PublicKeySignStatus::Success", first);

            byte[] publicKey = (await KeyCredentialManager.OpenAsync(KeyName)).Credential.RetrievePublicKey();
            // The captured lowercase hex is decoded as the signature, not as the key, so a missing
            // match would give empty bytes and fail verification below.
            byte[] signature = Convert.FromHexString(Regex.Match(first, "PublicKey::([0-9a-f]+)").Groups[1].Value);
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(publicKey, out _);
                // The data checked is the exact SubjectPublicKeyInfo bytes that RetrievePublicKey
                // returns, so the key must have signed its own encoding.
                Assert.True(rsa.VerifyData(publicKey, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }

            string second = await HelloHelper.SetHelloKeys();
            Assert.Contains("KCM::OpenStatus::Success", second);
            Assert.DoesNotContain("RequestingCreate", second);
            Assert.Contains("PublicKey::", second);
            // Identical public key bytes show that the second call opened the first key instead of
            // creating a new one.
            Assert.Equal(publicKey, (await KeyCredentialManager.OpenAsync(KeyName)).Credential.RetrievePublicKey());
        }

        [Fact]
        public async Task Clear_DeletesTheKeyThatStartMade()
        {
            await HelloHelper.SetHelloKeys();

            string output = await HelloHelper.DeleteHelloKey();
            Assert.Contains("Delete::HelloSupported: True", output);
            Assert.Contains("Delete::Success.", output);
            Assert.Equal(KeyCredentialStatus.NotFound, (await KeyCredentialManager.OpenAsync(KeyName)).Status);
        }

        [Fact]
        public async Task Clear_WithNoKey_ReportsTheExceptionAndNoSuccess()
        {
            // The constructor has already deleted the key, so this call has nothing to remove.
            string output = await HelloHelper.DeleteHelloKey();
            Assert.Contains("Exception: ", output);
            Assert.DoesNotContain("Delete::Success", output);
        }
    }
}
