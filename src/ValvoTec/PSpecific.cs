/*
 * Android-only helpers: one reads the installed package's version name, falling back to a
 * placeholder on any error, and one checks the build fingerprint for marker substrings.
 */
using System;
using EldeLio.AppUtils;
using EldeLio.Utils;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.OS;


namespace ValvoTec {
  public static class PSpecific {
    public static string AppVersion() {
      string versionName;
      try {
        var ctx = Android.App.Application.Context;
        versionName = ctx.PackageManager.GetPackageInfo(ctx.PackageName, 0).VersionName;
      }
      catch { versionName = "?.?.?"; }
      return versionName;
    }

    public static bool IsEmulator() {
      // A null fingerprint counts as not an emulator.
      if(Android.OS.Build.Fingerprint != null) {
        if(Android.OS.Build.Fingerprint.Contains("vbox") || Android.OS.Build.Fingerprint.Contains("generic")) {
          return true;
        }
      }
      return false;
    }

  }
}
