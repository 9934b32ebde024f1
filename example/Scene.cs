// The start: it does the engine's part, building the scene, then running a frame a typed line (README).
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
  /// <summary>
  /// Installed as the current context at the start of every Frame, so the continuation after each
  /// awaited server call is posted here and runs inside RunUntilIdle, not on a thread-pool thread.
  /// </summary>
  static UnitySynchronizationContext mainThread;

  public static void Main(string[] args)
  {
    // The first argument is the server address handed to ADokManager; after that, one frame runs
    // per console line until input ends or Application.Quit sets quitting.
    Build(args[0]);
    string line;
    while (!Application.quitting && (line = Console.ReadLine()) != null) Frame(line);
  }

  /// <summary>The manager and the four screens, each Inspector field bound to an object named after it.</summary>
  public static void Build(string serverAddress)
  {
    GameObject.all.Clear();
    Application.quitting = false;
    mainThread = new UnitySynchronizationContext();
    var adok = new GameObject("ADokManager").AddComponent<ADokManager>();
    adok.serverAddress = serverAddress;
    var league = new GameObject("refLeabueBtn");
    league.transform.parent = new GameObject("lstLeagues").transform;
    league.AddComponent<Button>();
    league.AddComponent<EachLeaguePlace>().txtData = league.AddComponent<Text>();
    league.SetActive(false);
    foreach (var type in new[] { typeof(TestAdok), typeof(Register), typeof(SetInfo), typeof(RegFuncs) })
    {
      var screen = new GameObject(type.Name).AddComponent(type);
      foreach (var field in type.GetFields())
      {
        // Rules are tried in order: the manager, the shared league template, Panel for GameObject
        // fields, then a red ColorBlock for NoPermition and green for any other. Failing all of
        // those, the field gets a new object named after it that holds a component of the field's
        // type, so a Text field gets its own object carrying a Text.
        field.SetValue(screen, field.FieldType == typeof(ADokManager) ? adok
          : field.Name == "refLeabueBtn" ? league
          : field.FieldType == typeof(GameObject) ? Panel(field.Name)
          : field.FieldType == typeof(ColorBlock) ? new ColorBlock { normalColor = field.Name == "NoPermition" ? new Color(1, 0, 0, 1) : new Color(0, 1, 0, 1) }
          : new GameObject(field.Name).AddComponent(field.FieldType));
      }
    }
    GameObject.SendMessageToAll("Start");
    GameObject.SendMessageToAll("OnApplicationFocus", true);
    Screen.Render();
  }

  static object Panel(string name)
  {
    var panel = new GameObject(name);
    // Panels whose names start with pnl begin hidden except pnlMain; any other GameObject field is
    // given a Button.
    if (name.StartsWith("pnl")) panel.SetActive(name == "pnlMain");
    else panel.AddComponent<Button>();
    return panel;
  }

  public static void Frame(string line)
  {
    SynchronizationContext.SetSynchronizationContext(mainThread);
    // Only the first space splits, so "Register.txtPhoneNo 0912 555" sets the field to "0912 555",
    // and a field path with no text clears it.
    var words = line.Trim().Split(' ', 2);
    var target = words[0].Split('.');
    if (words[0] == "escape") Input.down.Add(KeyCode.Escape);
    else if (Field(words[0]) is InputField field) field.text = words.Length > 1 ? words[1] : "";
    else if (target.Length == 2 && GameObject.Find(target[0]) is GameObject screen) screen.SendMessage(target[1]);
    else if (words[0] != "") Console.WriteLine("Unknown: " + line);
    // Update runs after the input is applied, so GetKeyDown sees Escape for exactly this frame;
    // queued replies then run before Render prints the frame's changes.
    GameObject.SendMessageToAll("Update");
    Input.down.Clear();
    mainThread.RunUntilIdle();
    Screen.Render();
  }

  /// <summary>A screen's field, such as "Register.txtPhoneNo"; null when there is none.</summary>
  public static object Field(string path)
  {
    var target = path.Split('.');
    var screen = GameObject.Find(target[0])?.GetComponent<MonoBehaviour>();
    return target.Length == 2 ? screen?.GetType().GetField(target[1])?.GetValue(screen) : null;
  }
}
