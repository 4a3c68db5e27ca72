using Assets.Source.Masters;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial screen shows one message at a time; UIMaster.CloseTutorial steps through them and
/// then changes to nextState.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public Text messageText;
    public string[] tutText;
    public int currentMessage;
    public GameMaster.GameState nextState;

    public void UpdateTutorText(string[] messages)
    {
        tutText = messages;
        currentMessage = 0;
        messageText.text = tutText[0];
    }

    public void NextMessage()
    {
        currentMessage++;
        messageText.text = tutText[currentMessage];
    }
}
