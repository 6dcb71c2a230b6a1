/*
 * Runs the end-of-level results panel as a timed chain of states. Go hides every element, fills
 * the stats texts and forces the Initial state. Update then advances one state each time the
 * animated counter has reached its target and no switch is pending. SwitchState waits, applies the
 * new state (showing elements, playing sounds, setting the counter's start and target) and clears
 * the switching flag, so only one switch is in progress at a time. Update also writes the counter
 * into the score, coins or rank text for the current state. Tap jumps the counter to its target
 * and shortens the next wait, and Stop forces Done.
 */
using UnityEngine;
using System.Collections;

public class EndOfLevelScore : MonoBehaviour {

	/// <summary>
	/// Displayed counter value, raised each frame by Update towards target; the states that count
	/// reset both.
	/// </summary>
	private int actual;
	private int target;
	public int coins;
	
	/// <summary>
	/// Current step of the panel sequence; Update and SwitchState both branch on it.
	/// </summary>
	private ScoreState state;

	public GameObject bigScoreText;
	public GameObject xpBonusText;
	public GameObject coinsText;
	public GameObject coinsStrap;
	public GameObject coinsPic;
	public GameObject rankArrow;
	public GameObject rankText;
	public GameObject rankStrap;
	public GameObject rankPic;
	public AudioClip tick;
	public AudioClip scoreFinish;
	public AudioClip coinsFinish;
	public AudioClip rankFinish;
	public TextMesh shotsFired;
	public TextMesh bubblesElim;
	public TextMesh accuracy;
	public TextMesh highestCombo;

	public GameObject[] bluebars;
	public GameObject fish;

    /// <summary>
    /// True from the moment a SwitchState starts waiting until it finishes, so Update does not
    /// queue a second switch meanwhile.
    /// </summary>
    private bool switching;
    /// <summary>
    /// Set by Tap; a switch that begins waiting while it is set waits about 0.0001 s instead of its
    /// delay, and the flag is cleared once that wait ends.
    /// </summary>
    private bool skip;
	
	public void Go()
	{
        // Each bar's Title and Value children are looked up by the path bar name plus /Title or
        // /Value, so the bar names must let those paths resolve.
        foreach (GameObject go in bluebars) {
            go.renderer.enabled = false;
            GameObject.Find(go.name + "/Title").renderer.enabled = false;
            GameObject.Find(go.name + "/Value").renderer.enabled = false;
        }

        bigScoreText.GetComponent<TextMesh>().text = string.Empty;
        coinsText.GetComponent<TextMesh>().text = string.Empty;
        rankText.GetComponent<TextMesh>().text = string.Empty;
        bigScoreText.renderer.enabled = false;
		xpBonusText.renderer.enabled = false;
		coinsText.renderer.enabled = false;
		coinsStrap.renderer.enabled = false;
		coinsPic.renderer.enabled = false;
		rankArrow.renderer.enabled = false;
		rankText.renderer.enabled = false;
		rankStrap.renderer.enabled = false;
		rankPic.renderer.enabled = false;

        // Math time.
        if (coins > 300) { coins = 300; }

		shotsFired.text = string.Empty + Main.Instance.ballsShot;
		bubblesElim.text = string.Empty + Main.Instance.totalGemsClearedInLevel;
		highestCombo.text = string.Empty + Main.Instance.maxCombo;
		
		// Accuracy is elimination events per shot as a percent, clamped to 0..100; for example 12
		// events over 40 shots gives 30. With no shots, 0/0 is NaN, which passes both clamps, so
		// the text check below turns it into 0%.
		float acc = ((float)Main.Instance.totelEliminationEvents / (float)Main.Instance.ballsShot) * 100f;
        if (acc > 100f) { acc = 100f; }
        if (acc < 0f) { acc = 0f; }
		
		accuracy.text = acc.ToString("N0") + "%";
		if (accuracy.text.Equals("NaN%")) { accuracy.text = "0%"; }

		// Forced so a new tally starts even if a previous one ended in Done.
		StartCoroutine(SwitchState(ScoreState.Initial, 0.01f, true));
	}

    public void Stop()
    {
        StartCoroutine(SwitchState(ScoreState.Done, 0.01f, true));
    }

    public void Tap()
    {
        // Finishes the current count at once; on the next frame Update sees actual == target and
        // queues the next state.
        actual = target;
        skip = true;
    }
	
	void Update ()
	{
		if (actual < target) {
			// MoveTowards on the x axis steps 2000 units per second, about 33 per frame at 60 fps,
			// so a 300-coin count takes roughly nine frames; the int cast truncates, and the tick
			// sound plays on every counting frame.
			Vector3 next = Vector3.MoveTowards(new Vector3(actual,0,0), new Vector3(target,0,0), Time.deltaTime * 2000);
			actual = (int)next.x;
			Main.Instance.PlaySound(tick, 0.6f);
			
			if (actual >= target) {
				actual = target;
			}
		} else if (actual == target && !switching) {
			// Each finished state queues its successor with a delay; BlueBarEntry has no case
			// because its own switch queues Done, and Done keeps setting hasDoneScoreCount on
			// every idle frame.
			switch (state) {
            case ScoreState.Initial:
                StartCoroutine(SwitchState(ScoreState.ScoreEnter, 0.1f, false));
			    break;
			case ScoreState.ScoreEnter:
                StartCoroutine(SwitchState(ScoreState.ScoreAddXP, 0.5f, false));
			    break;
			case ScoreState.ScoreAddXP:
				Main.Instance.PlaySound(Main.Instance.sweet, 0.6f);
                StartCoroutine(SwitchState(ScoreState.CoinsEnter, 0.5f, false));
			    break;
			case ScoreState.CoinsEnter:
                StartCoroutine(SwitchState(ScoreState.CoinsCount, 0.5f, false));
			    break;
			case ScoreState.CoinsCount:
				// laded the money x 300, kerching
				Main.Instance.PlaySound(Main.Instance.kerching, 0.6f);
                StartCoroutine(SwitchState(ScoreState.RankEnter, 0.5f, false));
			    break;
			case ScoreState.RankEnter:
                StartCoroutine(SwitchState(ScoreState.RankCount, 0.5f, false));
			    break;
			case ScoreState.RankCount:
			    // the fish
				Main.Instance.PlaySound(Main.Instance.levelCompleteNoise, 0.6f);
                StartCoroutine(SwitchState(ScoreState.BlueBarEntry, 0.5f, false));
			    break;
            case ScoreState.Done:
                Main.Instance.hasDoneScoreCount = true;
                break;
			}
		}
		
		// Mirrors the counter into the text of the current state; in ScoreEnter and ScoreAddXP the
		// first frame only shows the big score text and later frames write the formatted value.
		switch (state) {
		case ScoreState.Initial:
			break;
		case ScoreState.ScoreEnter:
        case ScoreState.ScoreAddXP:
            if (bigScoreText.renderer.enabled)
            {
                bigScoreText.GetComponent<TextMesh>().text = Main.Instance.FormatNumber(actual);
            }
            else
            {
                bigScoreText.renderer.enabled = true;
            }
			break;
		case ScoreState.CoinsEnter:
		case ScoreState.CoinsCount:
			coinsText.GetComponent<TextMesh>().text = actual + string.Empty;
			break;
		case ScoreState.RankEnter:
		case ScoreState.RankCount:
			rankText.GetComponent<TextMesh>().text = actual + "%";
			break;
		case ScoreState.Done:
			//Done
			break;
		}
	}

    /// <summary>
    /// Sets switching first so Update queues nothing else while this coroutine waits.
    /// </summary>
    IEnumerator SwitchState(ScoreState newState, float after, bool force)
	{
        switching = true;
        yield return new WaitForSeconds(skip ? 0.0001f : after);
        skip = false;

		// Without force, a switch to the current state or out of Done does nothing; Go and Stop
		// force it so the tally can be restarted or ended from any state.
		if (state != newState && state != ScoreState.Done || force) {

            state = newState;

            switch (state)
            {
                case ScoreState.Initial:
                    break;
                case ScoreState.ScoreEnter:
                    // Score Bonus
                    Main.Instance.PlaySound(tick, 0.6f);

                    break;
                case ScoreState.ScoreAddXP:
                    // 'Plus X% XP bonus!'

                    xpBonusText.renderer.enabled = true;
                    // The bonus is half the level, taking the even level at or below it: level 7
                    // gives (7 - 1) / 2 = 3 and level 8 gives 4.
                    xpBonusText.GetComponent<TextMesh>().text =
                        ((Main.Instance.currentLevel % 2 == 0 ? Main.Instance.currentLevel : Main.Instance.currentLevel - 1) / 2) + "% XP Score Bonus";

                    break;
                case ScoreState.CoinsEnter:
                    // Money Total // intro sound
                    Main.Instance.PlaySound(tick, 0.6f);
                    // A zero target keeps Update from counting until CoinsCount sets the real
                    // target.
                    actual = 0; target = 0;
                    coinsText.renderer.enabled = true;
                    coinsStrap.renderer.enabled = true;
                    coinsPic.renderer.enabled = true;

                    break;
                case ScoreState.CoinsCount:
                    // kerching + coins join
                    actual = 0;
                    // coins was capped at 300 in Go, so this count stops at 300 at most.
                    target = coins;

                    break;
                case ScoreState.RankEnter:
                    // Percentile // intro sound
                    Main.Instance.PlaySound(tick, 0.6f);
                    actual = 0; target = 0;
                    rankText.renderer.enabled = true;
                    rankStrap.renderer.enabled = true;
                    rankArrow.renderer.enabled = true;
                    rankPic.renderer.enabled = true;

                    break;
                case ScoreState.RankCount:

                    // The rank count runs to the XP percent reached towards the next level.
                    actual = 0;
                    target = Main.Instance.xpPercent;

                    break;
                case ScoreState.BlueBarEntry:

                    // Bars appear 0.1 s apart, each with a tick and a single bounce; switching
                    // stays true during the loop, holding Update's chain.
                    foreach (GameObject go in bluebars)
                    {
                        Main.Instance.PlaySound(tick, 0.6f);
                        go.renderer.enabled = true;
                        GameObject.Find(go.name + "/Title").renderer.enabled = true;
                        GameObject.Find(go.name + "/Value").renderer.enabled = true;

                        go.animation["BlueBarBounce"].wrapMode = WrapMode.Once;
                        go.animation.Play("BlueBarBounce");

                        yield return new WaitForSeconds(0.1f);
                    }

                    // Done is queued only after every bar has bounced in.
                    StartCoroutine(SwitchState(ScoreState.Done, 0f, false));

                    fish.animation.Play("FishBob2");

                    break;
            }
		}

        switching = false;
	}
}
