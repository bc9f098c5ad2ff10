/*
 * Computes SHA-256 digests of a file's contents or a string's UTF-8 bytes and returns them as 64
 * lowercase hex characters. Any exception inside the try yields an empty string instead, so
 * callers must read an empty result as failure.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SharedMessages;

public static class Sha256Utils
{
    public static string Encrypt(FileInfo file)
    {
        using SHA256 sha = SHA256.Create();
        try
        {
            using FileStream fileStream = file.OpenRead();
            return BitConverter.ToString(sha.ComputeHash(fileStream)).Replace("-", "").ToLower();
        }
        catch
        {
            // ignored
        }

        return string.Empty;
    }

    public static string Encrypt(string key)
    {
        using SHA256 sha = SHA256.Create();
        try
        {
            return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", "").ToLower();
        }
        catch
        {
            // ignored
        }

        return string.Empty;
    }
}
