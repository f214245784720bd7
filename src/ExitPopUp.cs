/*
 * Exit confirmation popup: registers itself as the shared instance, records its analytics location
 * and quits the application when asked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitPopUp : PopupUI
{
    public static ExitPopUp instance;

    void Awake()
    {
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.EXIT_POPUP);
        instance = this;
    }

    public void QuitApplication()
    {
        Application.Quit();
    }
}
