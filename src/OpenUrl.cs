/*
 * Opens the address held in link whenever OpenLink is called.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour {
    public string link;

    public void OpenLink()
    {
        Application.OpenURL(link);
    }
}
