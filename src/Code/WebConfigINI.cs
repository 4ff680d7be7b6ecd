/*
 * Walks the lines, remembering the last [section] header, and returns the trimmed text after
 * "Setting=" on the first match in the asked section, else "".
 */
using System.IO;
using System.Web;

// Settings of the site read from its INI file, App_Data/WebConfig.ini, at every call.
public static class WebConfigINI
{
    public enum SectionName { CONSTANT }
    public enum SettingName { ReportSessionAutoLoad }

    public static string value(SectionName section, SettingName setting)
    {
        string current = "";
        foreach (string line in File.ReadAllLines(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "WebConfig.ini")))
        {
            string text = line.Trim();
            if (text.StartsWith("["))
                current = text.Trim('[', ']');
            else if (current.Equals(section.ToString()) && text.StartsWith(setting + "="))
                return text.Substring(setting.ToString().Length + 1).Trim();
        }
        return "";
    }
}
