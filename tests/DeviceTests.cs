/*
 * Covers the device features of the TestAdok screen: permission requests, ads, avatar pictures and
 * crash logging. Answer sets the lines read from standard input in order, so each request gets its
 * reply in turn.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DeviceTests : SceneTest
{
  [Fact]
  public void DeniedThenGrantedPermissionIsColouredAfterFocus()
  {
    var screen = GameObject.Find("TestAdok").GetComponent<TestAdok>();
    // The first request is answered no and the second yes. The button colours are compared with
    // the screen's NoPermition and PermitionGranted blocks.
    Answer("no", "yes");
    Do("TestAdok.RequesCameraAccessPermition");
    Assert.Equal(screen.NoPermition, screen.CameraAccessBtn.GetComponent<Button>().colors);
    Do("TestAdok.RequesCameraAccessPermition");
    Assert.Equal(screen.PermitionGranted, screen.CameraAccessBtn.GetComponent<Button>().colors);
  }

  [Fact]
  public void AdReportsWhetherItWasWatched()
  {
    // yes makes the first ad count as finished, and no makes the second count as skipped.
    Answer("yes", "no");
    Do("TestAdok.ShowAdv");
    Assert.Equal("AdvsResults:advFinished", Shown("TestAdok.txtResult"));
    Do("TestAdok.ShowAdv");
    Assert.Equal("AdvsResults:advSkipped", Shown("TestAdok.txtResult"));
  }

  [Fact]
  public void AvatarKeepsTheLastPngPicture()
  {
    var png = Path.GetTempFileName();
    File.WriteAllBytes(png, new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 3, 0, 0, 0, 2 });
    // The first path holds the bytes written above, and the second is a fresh empty temp file. The
    // log is expected to report a 3x2 sprite.
    Answer(png, Path.GetTempFileName());
    Do("TestAdok.AvatarChooseImage", "TestAdok.AvatarCaptureImage", "TestAdok.ShowAvatarImg");
    Assert.Contains("AvatarImg: sprite 3x2", console.ToString());
  }

  [Fact]
  public void CrashIsLoggedAndTheScreenRunsOn()
  {
    // The step after the crash must still switch panels, so the exception is logged and later
    // steps keep running.
    Do("TestAdok.Crash", "TestAdok.GoToAdv");
    Assert.Contains("InvalidOperationException: Crash", console.ToString());
    Assert.True(GameObject.Find("pnlAdv").activeSelf);
  }
}
