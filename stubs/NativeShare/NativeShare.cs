// Stands in for the NativeShare plugin (the phone's share sheet): prints what would be shared.
using System;

public static class NativeShare
{
    public static void Share(string body, string filePath = null, string url = null, string subject = "", string mimeType = "text/html", bool chooser = false, string chooserText = "Select sharing app")
    {
        Console.WriteLine("NativeShare: [" + mimeType + "] subject='" + subject + "' body='" + body + "' file='" + filePath + "' url='" + url + "'");
    }
}
