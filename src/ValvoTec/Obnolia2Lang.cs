/*
 * Loads translation strings for the chosen language from an embedded text resource into Xlt.
 * French selects the "fr" file and every other language uses "en".
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

using EldeLio.Models.AdminObjects;
using EldeLio.Utils;

namespace ValvoTec {
  public static class Obnolia2Lang {
    public static void ApplyLanguage(ELanguage languageCode) {
      Xlt.Initialize();

      string langId = (languageCode == ELanguage.French) ? "fr" : "en";
      string fileName = "Lang_" + langId + ".txt";

      string text = string.Empty;

      try {
        var assembly = Assembly.GetExecutingAssembly();
        string[] resourceNames = assembly.GetManifestResourceNames();
        foreach(var resourceName in resourceNames) {
          // The first resource whose name ends with the file name is read; a null stream ends the
          // search.
          if(resourceName.EndsWith(fileName, StringComparison.OrdinalIgnoreCase)) {
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            if(stream == null) { break; }
            using(StreamReader sr = new StreamReader(stream, Encoding.GetEncoding("UTF-8"))) {
              text = sr.ReadToEnd();
              break;
            }
          }
        }
      }
      catch(Exception) {
      }

      // Any read failure is swallowed and leaves text empty, so Xlt keeps only what Initialize set
      // up.
      if(!string.IsNullOrWhiteSpace(text)) {
        //split by new lines
        string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

        foreach(string line in lines) {
          // Each line splits at its first comma, so values may contain commas: "Key , a, b" gives
          // key "Key" and value "a, b". Lines with no comma, or one only at the start, are
          // skipped.
          int comma = line.IndexOf(',');
          if( comma > 0 ) {
            string key = StrUtils.Left(line, comma).Trim();
            if(!string.IsNullOrEmpty(key)) {
              string value = StrUtils.From(line, comma + 1).Trim();
              Xlt.AddEntry(key, value);
            }
          }
        }
      }
    }

  }
}
