using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The script on each league button that TestAdok builds: the league's text, its id and the player's count in it.
/// </summary>
public class EachLeaguePlace : MonoBehaviour
{
  public Text txtData;
  public string leagueId;
  public int myCount;
}
