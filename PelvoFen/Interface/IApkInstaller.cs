/*
 * Platform contract for launching an app by package name, installing an APK with an optional
 * completion callback, and requesting permissions.
 */
using System;
using System.Threading.Tasks;

namespace PelvoFen.Interface
{
    public interface IApkInstaller
    {
        Task<bool> LaunchApp(string packageName);
        void InstallApk(string apkFilePath);
        void InstallApk(string apkFilePath, Action onInstallComplete);
        bool RequestPermissions();
    }
}
