/*
 * Shows the tournament countdown as two-digit days, hours, minutes and seconds. It starts from
 * ScoreManager's remaining time each time it is enabled and subtracts the frame time every frame.
 */
using UnityEngine;
using System;

public class TournamentCountdownScript : MonoBehaviour  
{

    public TextMesh days;
    public TextMesh hours;
    public TextMesh minutes;
    public TextMesh seconds;

    private TimeSpan ts;
    private double timeRemaining;

    #region Tournament Item Initialisation

    void Awake()
    {
        ts = new TimeSpan(0);
    }

    void OnEnable()
    {
        Set(ScoreManager.Instance.TimeLeftInTournament);
    }

    public void Set(double timeRemaining)
    {
        // Only ts drives the display; this copy is not read by the code here.
        this.timeRemaining = timeRemaining; // For debug purposes...
        ts = TimeSpan.FromSeconds(timeRemaining);
    }
    #endregion

    void Update()
    {
        #region Tournament Item Update
        // The labels stop changing after the first update that takes the span below zero.
        if (ts.TotalSeconds >= 0)
        {
            ts = ts.Subtract(TimeSpan.FromSeconds(Time.deltaTime));
            days.text = ts.Days.ToString("D2");
            hours.text = ts.Hours.ToString("D2");
            minutes.text = ts.Minutes.ToString("D2");
            seconds.text = ts.Seconds.ToString("D2");
        }
        #endregion
    }
}
