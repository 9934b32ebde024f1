/*
 * Shared base for every test class. Console output is redirected, which is process-wide, so tests
 * run one at a time. Helpers turn each step string into one Scene.Frame call, read Text fields by
 * name, queue standard-input replies and pull SMS codes from the captured output.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test: a game server on a free loopback port, and the scene the example builds.</summary>
public abstract class SceneTest
{
  /// <summary>
  /// Holds everything the test writes to Console. Sms and the log assertions search it.
  /// </summary>
  protected readonly StringWriter console = new StringWriter();
  protected readonly string address;

  protected SceneTest()
  {
    Console.SetOut(console);
    // Binding port 0 lets the OS pick a free port. The listener stops right away so the game
    // server can take that port.
    var free = new TcpListener(IPAddress.Loopback, 0);
    free.Start();
    address = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
    free.Stop();
    new GameServer(address);
    Scene.Build(address);
  }

  protected static void Do(params string[] lines)
  {
    // Steps run as separate frames in the order given.
    foreach (var line in lines) Scene.Frame(line);
  }

  protected static void SignUp(string user) => Do("Register.txtUserName " + user, "Register.txtPass pw", "Register.RegisterPlayerWithuserPass");
  protected static ADokManager Adok => UnityEngine.GameObject.Find("ADokManager").GetComponent<ADokManager>();
  protected static string Shown(string field) => ((Text)Scene.Field(field)).text;
  protected static void Answer(params string[] lines) => Console.SetIn(new StringReader(string.Join("\n", lines)));
  /// <summary>
  /// Takes the last code sent to that phone, so a later send wins. If none was logged, Last throws.
  /// </summary>
  protected string Sms(string phone) => Regex.Matches(console.ToString(), $"SMS to {phone}: your code is (\\d+)").Last().Groups[1].Value;
}
