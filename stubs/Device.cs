// Stand-in for the Android device behind Unity's Java bridge: the camera and gallery plugin
// (com.nordicedu.media.MediaPlugin). Taking or picking a photo or video answers with the file named
// by the setting CAMERA_FILE; none set (or no such file), the plugin's error. It answers from
// another thread, as the device does.
using System;
using System.IO;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Device
    {
        internal static void Call(string className, string method, object[] args)
        {
            if (className != "com.nordicedu.media.MediaPlugin") throw new InvalidOperationException("No Java class " + className);
            var callback = (AndroidJavaProxy)args[args.Length - 1];
            string file = Environment.GetEnvironmentVariable("CAMERA_FILE") ?? "";
            Task.Run(() =>
            {
                if (file != "" && File.Exists(file)) callback.Invoke("OnSuccess", Path.GetFullPath(file));
                else callback.Invoke("OnError", method + ": no picture was taken");
            });
        }
    }
}
