/*
 * Command-line tool that encodes or decodes a single string argument and prints the result, taking
 * the direction from a first argument of "0" or "1". The exit code is 0 on success and 1 for wrong
 * usage or any thrown error.
 */
using System;
using GrapeCity.Enterprise.Monitor.Common.Utils;

namespace GrapeCity.Enterprise.Monitor.EODS;

public static class Program
{
    public static int Main(string[] args)
    {
        // Exactly two arguments are required, and any other count exits before the mode is
        // checked.
        if (args.Length != 2)
        {
            Console.WriteLine("Usage: dotnet eods.dll '0/1' 'ConnectionString'");
            Console.WriteLine("** Note: '0' represents encryption, '1' represents decryption.");
            return 1;
        }

        // args[0] "0" or "1"
        switch (args[0])
        {
            case "0":
                return EncryptString(args[1]);
            case "1":
                return DecryptString(args[1]);
            // Matching is an exact string comparison, so values such as "00" or " 1" land here.
            default:
                Console.WriteLine("Invalid parameter, the first parameter only supports '0' or '1'");
                return 1;
        }
    }

    private static int EncryptString(string data)
    {
        // Exceptions from the encoder become a printed message and exit code 1 instead of a crash.
        try
        {
            var encryptedString = EncryptionUtils.Encode(data);
            Console.WriteLine("Encrypted String: " + encryptedString);
            return 0;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Sorry, encrypt string failed. Error: " + ex.Message);
            return 1;
        }
    }

    private static int DecryptString(string data)
    {
        // Decoding failures are handled the same way as encoding failures.
        try
        {
            var decryptedString = DecryptionUtils.Decode(data);
            Console.WriteLine("Decrypted String: " + decryptedString);
            return 0;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Sorry, decrypt string failed. Error: " + ex.Message);
            return 1;
        }
    }
}
