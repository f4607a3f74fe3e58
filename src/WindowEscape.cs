/*
 * Escape menu window whose buttons close the menu, open the tutorial or settings after closing it,
 * or quit. Quitting disconnects from Photon, waits until the connection is gone, then loads build
 * scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class WindowEscape : Window
{
    ES3AutoSaveMgr autoSaveMgr;

    void Start()
    {
        type = WINDOW_TYPE.ESCAPEMENU;
    }

    public void CloseMenu()
    {
        IngameHUD.instance.CloseMenu();
    }

    public void OpenTutorial()
    {        
        IngameHUD.instance.CloseMenu();
        IngameHUD.instance.OpenTutorial();
    }

    public void OpenSettings()
    {
        IngameHUD.instance.CloseMenu();
        IngameHUD.instance.OpenSettings(true);
    }

    public void QuitGame()
    {
        StartCoroutine(DisconnectAndQuit(0));
    }

    IEnumerator DisconnectAndQuit(int scene)
    {
        PhotonNetwork.Disconnect();

        // Checked once per frame, so the scene load starts only after Photon reports no
        // connection.
        while (PhotonNetwork.IsConnected)
            yield return null;

        SceneManager.LoadSceneAsync(0);
    }
}
