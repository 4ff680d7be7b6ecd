using System;
using System.IO;
using System.Web;

// Every catch block of the site writes its exception here: App_Data/Log.txt.
public static class Log
{
    public static void writeLog(Exception ex)
    {
        File.AppendAllText(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "Log.txt"), DateTime.Now + " " + ex + Environment.NewLine);
    }
}
