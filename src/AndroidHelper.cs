/*
 * Maps the Escape key, which Unity also raises for the Android back button, to an in-game action.
 * Tutorial states swallow it, an open popup is handled before anything else, and only with no
 * popup does the app state choose between quitting, pausing, leaving the second-chance screen or
 * stepping through the game-over screen. Most branches send a button name to
 * Main.Instance.DoButton, so Back acts like tapping that button.
 */
using UnityEngine;

public class AndroidHelper : MonoBehaviour
{
    bool wait = false;

    void Update()
    {
        // Escape key
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // The key is ignored while input is blocked globally or this component is waiting.
            if (Main.BlockInput || wait)
            {
                return;
            }

            FFPopup popup = PopupManager.Instance.GetCurrentPopup();
            FFScreen screen = ScreenManager.Instance.GetCurrentScreen();

            Debug.Log("ESCAPE");
            if (Main.Instance.state == AppState.Tutorial_A_1 ||
                Main.Instance.state == AppState.Tutorial_A_2 ||
                Main.Instance.state == AppState.Tutorial_A_3 ||
                Main.Instance.state == AppState.Tutorial_A_4)
            {
                // prevent escaping the tutorial popup
                return;
            }
            else if( popup is Popup_Pause && !Main.Instance.TutorialCompleted)
            {
                // The pause popup stays open on Back until the tutorial has been completed.
                return;
            }
            else if( popup is Popup_Pause )
            {
                Main.Instance.DoButton("BTN_Pause_Exit");
                return;
            }
            else if( popup is Popup_QuitToMenu )
            {
                Main.Instance.DoButton("BTN_Quit_Yes");
                return;
            }
            else if( popup != null )
            {
                Main.Instance.DoButton("BTN_PopupClose");
                return;
            }

            // This is reached only when no popup is open; states not listed here ignore the key.
            switch(Main.Instance.state)
            {
                case AppState.MainMenu:
                    Application.Quit();
                    break;
                case AppState.Game:
                    // Back during play pauses the game, but not once the game is over.
                    if (!Main.Instance.gameover)
                    {
                        Main.Instance.Pause(true);
                    }
                    break;
                case AppState.Pause:

                    Screen_SecondChance secondChanceScreen = ScreenManager.Instance.GetCurrentScreen() as Screen_SecondChance;
                    if (secondChanceScreen != null)
                    {
                        Main.Instance.DoButton("BTN_QuitSecondChance");
                    }
                    break;
                case AppState.Rackup:
                    // A: game over screen
                    Screen_GameOver gameOverScreen = screen.GetComponent<Screen_GameOver>();

                    // Rackup expects the current screen to carry Screen_GameOver. Back first
                    // closes an open overlay, then skips the running animation, and quits only
                    // once HasFinished is true, so each press advances one step.
                    if (gameOverScreen.HasFinished == false)
                    {
                        if (gameOverScreen.CurrentOverlay != OverlayType.NONE)
                        {
                            // close overlay
                            Main.Instance.DoButton("BTN_DismissXP");
                        }
                        else
                        {
                            // skip game over animation
                            gameOverScreen.Skip();
                        }
                    }
                    else
                    {
                        // everything is finished - quit
                        Main.Instance.DoButton("BTN_Quit");
                    }
                    break;
            }
        }
    }
}
