using UnityEngine;

using System;

public class Timer : MonoBehaviour
{

	/// <summary>
	/// Gets or sets the time.
	/// </summary>
	/// <value>
	/// The time.
	/// </value>
	public float time;
	
	/// <summary>
	/// Gets or sets the callback.
	/// </summary>
	/// <value>
	/// The callback.
	/// </value>
	public Action callback;

	/// <summary>
	/// The start time of the timer.
	/// </summary>
	protected float startTime;
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="Timer"/> auto destroy.
	/// </summary>
	/// <value>
	/// <c>true</c> if auto destroy; otherwise, <c>false</c>.
	/// </value>
	public bool autoDestroy = true;
	
	/// <summary>
	/// Gets or sets <c>true</c> if the timer starts at its init.
	/// </summary>
	/// <value>
	/// The auto start.
	/// </value>
	public bool autoStart = true;

	protected bool enable = true;

    /// <summary>
    /// All timers built through Create share a single host GameObject, each as a separate
    /// component.
    /// </summary>
    protected static GameObject TIMER_INSTANCE = null;

	void Start()
	{
		reinit();
        // reinit runs before the enable flag is set, so a later start() still resets the clock.
        enable = autoStart;
	}

	public bool isRunning()
	{
		return enable;
	}

	public void reinit()
	{
		startTime = Time.realtimeSinceStartup;
	}

	public void start()
	{
		reinit();
		enable = true;
	}

	public void stop()
	{
		enable = false;
	}
	
	public void kill()
	{
		Destroy(this);
	}

	void Update()
	{
		// Real time is used, so the timer keeps running while timeScale is 0.
		if (enable && Time.realtimeSinceStartup - startTime > time)
		{
			if (callback != null)
				callback();
			// The timer stops after firing, so without autoDestroy it fires once and waits for
			// start().
			this.stop();
			
			if (autoDestroy)
			{
				Destroy(this);
			}
		}
	}
	
    /// <summary>
    /// Creates a timer instance and returns it.
    /// </summary>
    /// <param name='_time'>
    /// the behaviour time.
    /// </param>
    /// <param name='_cb'>
    /// the callback.
    /// </param>
    /// <param name='_autostart'>
    /// if autostart: the timer starts directly.
    /// </param>
    public static Timer Create(float _time, Action _cb, bool _autostart = false)
    {
        GameObject timerObj = TIMER_INSTANCE;
        if (timerObj == null)
        {
            timerObj = new GameObject("Timer");
            TIMER_INSTANCE = timerObj;
        }

        Timer timer = timerObj.AddComponent<Timer>();
        timer.time = _time;
        timer.callback = _cb;
        // Timers from Create are never destroyed automatically and are not started unless
        // _autostart is true. Call kill() to remove one.
        timer.autoDestroy = false;
        timer.autoStart = _autostart;
        return timer;
    }

}
