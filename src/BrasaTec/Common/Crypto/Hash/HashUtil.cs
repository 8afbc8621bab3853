/*
 * Computes SHA-1, SHA-256 or SHA-512 digests of a file's contents or of a byte array and returns
 * them as lowercase hex strings. Each public Do method creates its algorithm, passes it to one of
 * the two internal helpers, and disposes it when the helper returns. Both helpers turn any failure
 * into an empty string. A real digest is never empty, so an empty result is how callers detect
 * failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

namespace BrasaTec.Common.Crypto.Hash
{
    ///
    /// Compute MessageDigest hashes for file paths and byte arrays.
    ///
    /// https://learn.microsoft.com/en-us/archive/blogs/csharpfaq/how-to-computing-the-hash-of-a-file
    /// https://learn.microsoft.com/en-us/dotnet/standard/security/cryptographic-best-practices
    ///
    /// SHA-1 cannot be made cryptographically secure for high-salience cryptographic uses,
    /// such as for secure digital signatures or P.I.I required to be highly encrypted.
    ///
    public static class HashUtil
    {
        /// <summary>
        /// Streams the whole file through the algorithm. Any failure is caught and traced with the
        /// path, and then empty is returned. Failures include a missing file, a file that cannot be
        /// opened, or a read error.
        /// </summary>
        internal static string GetFileChecksum(HashAlgorithm hashAlgorithm, string filePath)
        {
            try
            {
                // FileShare.ReadWrite lets the open succeed while another process still has the
                // file open for writing.
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // BitConverter gives uppercase byte pairs joined by dashes. For example, bytes
                    // 0xAB, 0x01 become "AB-01", then "AB01", then "ab01". A SHA-256 digest
                    // therefore ends up as 64 characters.
                    string hashStr = BitConverter.ToString(hashAlgorithm.ComputeHash(stream)).Replace("-", string.Empty);
                    return hashStr.ToLowerInvariant();
                }
            }
            catch (Exception e)
            {
                Trace.TraceWarning("GetFileChecksum failed for " + filePath + ". Error: " + e.Message);
            }
            return string.Empty;
        }

        internal static string GetChecksum(HashAlgorithm hashAlgorithm, byte[] data)
        {
            // A null array returns empty without a trace warning. An empty array is hashed
            // normally and yields a full-length digest.
            if (data is null)
            {
                return string.Empty;
            }
            try
            {
                string hashStr = BitConverter.ToString(hashAlgorithm.ComputeHash(data)).Replace("-", string.Empty);
                return hashStr.ToLowerInvariant();
            }
            catch (Exception e)
            {
                Trace.TraceWarning("GetChecksum failed. Error: " + e.Message);
            }
            return string.Empty;
        }

        [Obsolete("SHA-1 is cryptographically weak. Use DoSHA256() or DoSHA512() for security-sensitive applications.")]
        public static string DoSHA1(string filePath)
        {
            // A fresh algorithm per call means no instance is ever shared between calls. The using
            // block disposes it only after the helper has produced the string.
            using (var sha1 = SHA1.Create())
            {
                return GetFileChecksum(sha1, filePath);
            }
        }

        public static string DoSHA256(string filePath)
        {
            using (var sha2_256 = SHA256.Create())
            {
                return GetFileChecksum(sha2_256, filePath);
            }
        }

        public static string DoSHA512(string filePath)
        {
            using (var sha2_512 = SHA512.Create())
            {
                return GetFileChecksum(sha2_512, filePath);
            }
        }

        [Obsolete("SHA-1 is cryptographically weak. Use DoSHA256() or DoSHA512() for security-sensitive applications.")]
        public static string DoSHA1(byte[] data)
        {
            // Same pattern as the file overloads, but through GetChecksum, which also maps null
            // data to an empty string.
            using (var sha1 = SHA1.Create())
            {
                return GetChecksum(sha1, data);
            }
        }

        public static string DoSHA256(byte[] data)
        {
            using (var sha2_256 = SHA256.Create())
            {
                return GetChecksum(sha2_256, data);
            }
        }

        public static string DoSHA512(byte[] data)
        {
            using (var sha2_512 = SHA512.Create())
            {
                return GetChecksum(sha2_512, data);
            }
        }
    }
}
