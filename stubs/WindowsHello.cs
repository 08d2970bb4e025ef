// Stand-in for Windows Hello (Windows.Security.Credentials, Windows.Security.Cryptography), used only off Windows
// so that HelloHelper.cs builds and runs unchanged in the tests. Hello is always supported, keys are RSA 2048 keys
// kept in memory by name, and the attestation always succeeds: there is no device, PIN or TPM behind it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Windows.Security.Credentials
{
    public enum KeyCredentialStatus { Success, NotFound }

    public enum KeyCredentialCreationOption { ReplaceExisting }

    public enum KeyCredentialAttestationStatus { Success }

    public sealed record KeyCredentialRetrievalResult(KeyCredentialStatus Status, KeyCredential Credential);

    public sealed record KeyCredentialAttestationResult(KeyCredentialAttestationStatus Status);

    public sealed record KeyCredentialOperationResult(KeyCredentialStatus Status, byte[] Result);

    public static class KeyCredentialManager
    {
        private static readonly Dictionary<string, KeyCredential> keys = new Dictionary<string, KeyCredential>();

        public static Task<bool> IsSupportedAsync() => Task.FromResult(true);

        public static Task<KeyCredentialRetrievalResult> OpenAsync(string name)
        {
            return Task.FromResult(keys.TryGetValue(name, out KeyCredential key)
                ? new KeyCredentialRetrievalResult(KeyCredentialStatus.Success, key)
                : new KeyCredentialRetrievalResult(KeyCredentialStatus.NotFound, null));
        }

        public static Task<KeyCredentialRetrievalResult> RequestCreateAsync(string name, KeyCredentialCreationOption option)
        {
            var key = new KeyCredential();
            // The option is ignored and no Hello prompt is shown. The key is always replaced,
            // which is what ReplaceExisting does on Windows.
            keys[name] = key;
            return Task.FromResult(new KeyCredentialRetrievalResult(KeyCredentialStatus.Success, key));
        }

        public static Task DeleteAsync(string name)
        {
            if (!keys.Remove(name))
            {
                throw new KeyNotFoundException($"No Hello key named {name}.");
            }
            return Task.CompletedTask;
        }
    }

    public sealed class KeyCredential
    {
        private readonly RSA rsa = RSA.Create(2048);

        public Task<KeyCredentialAttestationResult> GetAttestationAsync() =>
            Task.FromResult(new KeyCredentialAttestationResult(KeyCredentialAttestationStatus.Success));

        public byte[] RetrievePublicKey() => rsa.ExportSubjectPublicKeyInfo();

        /// <summary>
        /// Signs at once with no user verification, unlike Windows, which asks for Hello
        /// verification before signing.
        /// </summary>
        public Task<KeyCredentialOperationResult> RequestSignAsync(byte[] data) =>
            Task.FromResult(new KeyCredentialOperationResult(KeyCredentialStatus.Success,
                rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)));
    }
}

namespace Windows.Security.Cryptography
{
    public static class CryptographicBuffer
    {
        public static string EncodeToHexString(byte[] buffer) => Convert.ToHexStringLower(buffer);
    }
}
