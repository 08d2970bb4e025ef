/*
 * Opens or creates a Windows Hello key credential under a fixed name, checks its attestation and
 * has it sign its own public key, then reports each step in a log. Every step's status is appended
 * with a time-of-day stamp to a text log, and that log is returned to the caller. A second method
 * deletes the credential under the same name, so a later set call must create it again. Both
 * methods write exceptions into the log instead of throwing them.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Windows.Security.Credentials;
using Windows.Security.Cryptography;

namespace WindowsAttestationTest
{
    internal sealed class HelloHelper
    {
        // Set hello provisioned keys.
        internal static async Task<string> SetHelloKeys()
        {
            StringBuilder strOutput = new StringBuilder();
            // Any exception from a Hello call lands in the catch below, so the caller gets every
            // line logged up to the failure plus the exception text.
            try
            {
                bool isSupported = await KeyCredentialManager.IsSupportedAsync();
                strOutput.AppendLine($"{DateTime.Now.TimeOfDay.ToString()} HelloSupported::{isSupported.ToString()}");
                if (isSupported)
                {
                    KeyCredentialRetrievalResult kcr = await KeyCredentialManager.OpenAsync("WindowsAttestationTestKey");
                    strOutput.AppendLine($"{DateTime.Now.TimeOfDay.ToString()} KCM::OpenStatus::{kcr.Status.ToString()}");
                    // Opening fails when no credential exists yet, for example after a delete.
                    // RequestCreateAsync then asks the user to create one, and ReplaceExisting
                    // overwrites any credential with that name.
                    if (!kcr.Status.Equals(KeyCredentialStatus.Success))
                    {
                        strOutput.AppendLine($"{DateTime.Now.TimeOfDay.ToString()} KCM::OpenFailed::RequestingCreate.");
                        kcr = await KeyCredentialManager.RequestCreateAsync("WindowsAttestationTestKey", KeyCredentialCreationOption.ReplaceExisting);
                    }
                    strOutput.AppendLine($"{DateTime.Now.TimeOfDay.ToString()} KeyRetrievalStatus::{kcr.Status.ToString()}");
                    // Each later step runs only after the previous status is Success; otherwise
                    // the log ends with the failing status.
                    if (kcr.Status.Equals(KeyCredentialStatus.Success))
                    {
                        KeyCredentialAttestationResult attestation_result = await kcr.Credential.GetAttestationAsync();
                        strOutput.AppendLine($"{DateTime.Now.TimeOfDay.ToString()} GetAttestationStatus::{attestation_result.Status.ToString()}");
                        if (attestation_result.Status.Equals(KeyCredentialAttestationStatus.Success))
                        {
                            var publicKey = kcr.Credential.RetrievePublicKey();
                            // The credential signs the bytes of its own public key, and the result
                            // is the signature over those bytes.
                            KeyCredentialOperationResult keyResult = await kcr.Credential.RequestSignAsync(publicKey);
                            strOutput.AppendLine($"{DateTime.Now.TimeOfDay.ToString()} PublicKeySignStatus::{keyResult.Status.ToString()}");
                            if (keyResult.Status.Equals(KeyCredentialStatus.Success))
                            {
                                // The hex written here is the signature returned by
                                // RequestSignAsync.
                                strOutput.AppendLine($"{DateTime.Now.TimeOfDay.ToString()} PublicKey::{CryptographicBuffer.EncodeToHexString(keyResult.Result)}");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                strOutput.AppendLine($"{DateTime.Now.TimeOfDay.ToString()} Exception: {e.ToString()}");
            }

            return strOutput.ToString();
        }

        // Delete hello provisioned keys.
        public static async Task<string> DeleteHelloKey()
        {
            StringBuilder strOutput = new StringBuilder();
            try
            {
                bool isSupported = await KeyCredentialManager.IsSupportedAsync();
                strOutput.AppendLine($"{DateTime.Now.TimeOfDay.ToString()} Delete::HelloSupported: {isSupported.ToString()}");
                if (isSupported)
                {
                    // Success is logged only when DeleteAsync completes without throwing; a
                    // failure is logged through the catch.
                    await KeyCredentialManager.DeleteAsync("WindowsAttestationTestKey");
                    strOutput.AppendLine($"{DateTime.Now.TimeOfDay.ToString()} Delete::Success.");
                }
            }
            catch (Exception e)
            {
                strOutput.AppendLine($"{DateTime.Now.TimeOfDay.ToString()} Exception: {e.ToString()}");
            }

            return strOutput.ToString();
        }
    }
}
