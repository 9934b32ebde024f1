// Stand-ins for the phone (permission dialog, gallery, camera) and the video ad service: each asks on the
// console, and the next typed line answers.
using UnityEngine;

public static class Phone
{
  public static string Ask(string question)
  {
    Console.WriteLine(question);
    return Console.ReadLine() ?? "";
  }

  public static bool AskYes(string question) => Ask(question + " (yes/no)").Trim() == "yes";
  public static string PickFromGallery() => Ask("Gallery: path of the picture to choose?");
  public static string TakePicture() => Ask("Camera: path of the picture taken?");
}

public static class VideoAd
{
  public static bool Show() => Phone.AskYes("Video ad playing. Watched to the end?");
}

namespace UnityEngine.Android
{
  public static class Permission
  {
    public const string ExternalStorageRead = "android.permission.READ_EXTERNAL_STORAGE";
    public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";
    public const string Camera = "android.permission.CAMERA";
    static readonly HashSet<string> granted = new HashSet<string>();

    public static bool HasUserAuthorizedPermission(string permission) => granted.Contains(permission);

    /// <summary>The system dialog takes the focus while it shows.</summary>
    public static void RequestUserPermission(string permission)
    {
      GameObject.SendMessageToAll("OnApplicationFocus", false);
      if (Phone.AskYes("Allow " + permission + "?")) granted.Add(permission);
      GameObject.SendMessageToAll("OnApplicationFocus", true);
    }
  }
}
