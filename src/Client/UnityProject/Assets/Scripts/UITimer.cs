using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts down from the seconds given to InitTimer, or counts up when given zero or less. The time
/// is shown in timerLabel.
/// </summary>
public class UITimer : MonoBehaviour
{
    public UILabel timerLabel;
    
    private TimeSpan time;
    private DateTime startTime, endTime;
    private DateTime? pauseTime = null;
    
	WaitForSeconds timerWait;
    
    public bool HasExpired { get; private set; }

    public event Action onTimerExpire;
    
    /// <summary>
    /// Seconds since StartTimer, including paused and unfocused time, because pausing only moves
    /// endTime.
    /// </summary>
    public double ElapsedTime 
	{ 
		get { return CalculateDurationToNow(startTime).TotalSeconds; }
	}
    
    #region Unity Events

    void Awake()
    {
		timerWait = new WaitForSeconds(0.25f);
    }
    
    #endregion

    #region UITimer - Public methods
       
    //  Use a public void so they can be used with UI.SendMessage
    
    public void InitTimer(int seconds)
    {
        // Zero or less makes StartTimer count up instead of down.
        time = TimeSpan.FromSeconds(seconds);
        timerLabel.text = ConvertTimespanForDisplay(time);
    }
    
    public void StartTimer()
    {
        HasExpired = false;
        startTime = DateTime.Now;
        // Countdown progress lives in endTime. Pausing, focus loss and AddTime all push it later
        // instead of changing time.
        endTime = DateTime.Now.Add(time);

        if(time.TotalSeconds > 0)
        {
            StopCoroutine("UpdateCountdownTime");
            StartCoroutine("UpdateCountdownTime");
        } else {
            StopCoroutine("UpdateCountupTime");
            StartCoroutine("UpdateCountupTime");
        }
	}
    
    public void StopTimer()
    {
        StopCoroutine("UpdateCountdownTime");
        StopCoroutine("UpdateCountupTime");
    }
    #endregion
    
    #region UpdateTime
    //  Updated every frame
    IEnumerator UpdateCountdownTime()
    {
        while(true)
        {
            //while paused, push the end time back so the countdown does not advance
            if(Paused == true)
            {
                // Moving endTime by each frame's deltaTime keeps the remaining time fixed on
                // screen.
                addTime(Time.deltaTime);
            }
            //  How much time is left to the timer?
            else
            {
                DateTime now = DateTime.Now;
                if(now < endTime)
                {
                    TimeSpan timeLeft = CalculateDurationFromNow(endTime);
                    timerLabel.text = ConvertTimespanForDisplay(timeLeft);
                }
                else
                {
                    HasExpired = true;
                    NotifyExpiration();
                    yield break;
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Refreshes four times a second with the cached 0.25 s wait. It has no end and runs until
    /// StopTimer.
    /// </summary>
    IEnumerator UpdateCountupTime()
    {
        while(true)
        {
            TimeSpan timeElapsed = CalculateDurationToNow(startTime);
            timerLabel.text = ConvertTimespanForDisplay(timeElapsed);

            yield return timerWait;
        }
    }
    
    #endregion
    
    #region Utility methods
    
    /// <summary>
    /// Converts the given timespan to a human readable string
    /// </summary>
    /// <returns>Time formatted as 'mm:ss', prefixed with hours and days when they are non-zero</returns>
    /// <param name='timeSpan'>
    /// Time span.
    /// </param>
    string ConvertTimespanForDisplay (TimeSpan timeSpan)
    {
        // For example, 1 day 2 h 3 min 4 s gives "1:02:03:04", and 59 s gives "00:59".
        string timeString = "{0}:{1}";
        string timeFormat = string.Format(timeString, timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));

        if(timeSpan.Hours > 0)
        {
            timeFormat = string.Format(timeString, timeSpan.Hours.ToString("00"), timeFormat);
        }
        
        if(timeSpan.Days > 0)
        {
            timeFormat = string.Format(timeString, timeSpan.Days, timeFormat);
        }

        return timeFormat;
    }
    
    TimeSpan CalculateDurationFromNow (DateTime time)
    {
        DateTime now = DateTime.Now;
        
        return time.ToLocalTime() - now;
    }

    TimeSpan CalculateDurationToNow (DateTime time)
    {
        DateTime now = DateTime.Now;
        
        return now - time.ToLocalTime();
    }

    private void NotifyExpiration()
    {
        // Copying the delegate first means a handler removed between the check and the call cannot
        // leave a null to invoke.
        var onExpire = onTimerExpire;
        if(onExpire.IsNotNull())
        {
            onExpire();
        }
    }

    #endregion
    
    #region AddTime
    
    /// <summary>
    /// Adds time to count up
    /// </summary>
    /// <param name='inSeconds'>Time in seconds to add</param>
    public void AddTime(double inSeconds)
    {
        AddTime(inSeconds, false);
    }

    public void AddTime(double inSeconds, bool allowOverflow)
    {
        //  This only applies to countdown timers
        if(time.TotalSeconds > 0)
        {
            // Without overflow, added time is capped at the time already used. A 60 s timer with
            // 45 s left accepts at most 15 s, so the remaining time never exceeds the original
            // duration.
            if(!allowOverflow)
            {
                //  Calculate how much time is left
                TimeSpan timeLeft = time.Subtract(CalculateDurationFromNow(endTime));
                
                //  Make sure added time does not exceed the original duration
                if(timeLeft.TotalSeconds < inSeconds)
                {
                    inSeconds = timeLeft.TotalSeconds;
                }
            }
            
            addTime(inSeconds);
        }
    }
    
    private void addTime(double inSeconds)
    {
        endTime = endTime.AddSeconds(inSeconds);
    }
    
    
    
    
    #endregion
    
    #region Pause
    public bool Paused {private set; get;}
    
    public void PauseTimer(bool paused)
    {
        Paused = paused;
    }
    
    /// <summary>
    /// Focus loss and application pause both record pauseTime. Whichever returns first adds the gap
    /// to endTime and clears it, so the gap is only added once.
    /// </summary>
    void OnApplicationFocus(bool isFocused)
    {
        //  App is coming into focus
        if (isFocused)
        {
            if (pauseTime != null)
            {
                //  Coming back into focus we need see how much time has been lost while out of focus and add the time to the end time
                TimeSpan elapsedTime = DateTime.Now - pauseTime.Value;
                addTime(elapsedTime.TotalSeconds);
            }
            
            //  Set the pause time back to null as we are now in focus
            pauseTime = null;

        } else {
            //  left focus; pause time
            pauseTime = DateTime.Now;
        }
    }
    

    void OnApplicationPause(bool isPaused)
    {
        //  App is Paused
        if (isPaused)
        {
            //  set the paused time
            pauseTime = DateTime.Now;
        } else {
            //  App is comming out of Pause
            if (pauseTime != null)
            {
                //  Coming back out of pause we need see how much time has been lost while paused and add the time to the end time
                TimeSpan elapsedTime = DateTime.Now - pauseTime.Value;
                addTime(elapsedTime.TotalSeconds);
            }
            
            //  Set the pause time back to null as we are no longer in Pause
            pauseTime = null;
        }
    }
    
    #endregion
}
