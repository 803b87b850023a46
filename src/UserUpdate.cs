/*
 * A countdown registered with TickManager that calls a callback with user data when its time runs
 * out, optionally repeating. Construction registers it, but it does not count until Start or
 * ResetTime sets mUpdate. Update then compares the clock with the target, fires the callback and
 * calls Reset, which either schedules the next round or clears the state and unregisters.
 * Real-time mode reads Time.realtimeSinceStartup; otherwise DateTime.Now is used.
 */
using System;

using UnityEngine;

public class UserUpdate : ITick {
    private   int         mCurFrame;
    private   DateTime    mTargetTime;
    private   Action<object>   mCallback;
    protected object      mUserData;
    private   bool        mUpdate;
    
    private   bool        mIsRealTime ;
    private   float       mRealStartTime;
    private   float       mRealTargetTime;
    private   bool        mLoop;
    private   float       mTimeDistance;
    private readonly int TIMEDISTANCE = 10;
    public UserUpdate(float keepTime, Action<object> callback, object data,bool isRealTime,bool isLoop) {
        // A non-positive keepTime leaves the object unregistered, so it never fires.
        if (keepTime <= 0)
            return;
        mLoop = isLoop;
        mIsRealTime = isRealTime;
        if (mIsRealTime)
        {
            mRealStartTime = Time.realtimeSinceStartup;
            mRealTargetTime = mRealStartTime+keepTime;
        }
        else
        {
            mTargetTime = DateTime.Now.AddSeconds(keepTime);
        }
        mTimeDistance = keepTime;
        mCallback = callback;
        mUserData = data;
        TickManager.instance.AddTick(this);
    }

    public  static UserUpdate New(float keepTime, Action<object> callback) {
        return new UserUpdate(keepTime, callback, null,false,false);
    }

    public static UserUpdate New(float keepTime, Action<object> callback,object data)
    {
        return new UserUpdate(keepTime, callback, data, false,false);
    }

    public static UserUpdate New(float keepTime, Action<object> callback, object data,bool isRealTime) 
    {
        return new UserUpdate(keepTime, callback, data, isRealTime,false);
    }

    public static UserUpdate New(float keepTime, Action<object> callback, object data, bool isRealTime, bool isLoop)
    {
        return new UserUpdate(keepTime, callback, data, isRealTime, isLoop);
    }

    public void Start() {
        mUpdate = true;
    }

    public int GetLeftTime() {
        int time = 0;
        if (mIsRealTime)
        {
            // Truncates toward zero, so 2.9 seconds left reads as 2. Both branches go negative
            // once the target has passed.
            time = (int)(mRealTargetTime-Time.realtimeSinceStartup);
            return time;
        }
        else
        {
            TimeSpan span = mTargetTime - DateTime.Now;
            // Counts whole seconds only: a span of 1 day, 2 hours and 5 seconds gives 86400 + 7200
            // + 5 = 93605.
            time = span.Days * 3600 * 24 + span.Hours * 3600 + span.Minutes * 60 + span.Seconds;
        }
        return time;
        
    }

    public void Stop() {
        // Clearing mLoop first makes Reset take the stopping branch, even for a looping timer.
        mLoop = false;
        Reset();
    }

    public void ResetTime(float keepTime) {
        if (keepTime <= 0)
            return;
        mTimeDistance = keepTime;
        if (mIsRealTime)
        {
            mRealStartTime = Time.realtimeSinceStartup;
            mRealTargetTime = mRealStartTime + keepTime;
            mUpdate = true;
        }
        else
        {
            mTargetTime = DateTime.Now.AddSeconds(keepTime);
            mUpdate = true;
        }
    }

    /// <summary>
    /// Both arguments are ignored; progress comes only from the clocks.
    /// </summary>
    public void Update(int count,float deltaTime) {
        if (!mUpdate) return;
        if (mIsRealTime)
        {
            if (Time.realtimeSinceStartup >= mRealTargetTime)
            {
                // The callback runs before Reset, so inside it the timer still holds its data and
                // has not yet been rescheduled.
                if (mCallback != null)
                    mCallback(mUserData);
                Reset();
            }
        }
        else
        {
            // The DateTime clock is read only on every tenth call, so firing can lag the target by
            // up to ten ticks.
            mCurFrame++;
            if (mCurFrame >= TIMEDISTANCE)
            {
                mCurFrame = 0;
                if (DateTime.Now >= mTargetTime)
                {
                    if (mCallback != null)
                        mCallback(mUserData);
                    Reset();
                }
            }
        }
    }

    private void Reset() {
        if (mLoop && mTimeDistance >0)
        {
            if (mIsRealTime)
            {
                mRealStartTime = Time.realtimeSinceStartup;
                mRealTargetTime = mRealStartTime + mTimeDistance;
            }
            else
            {
                mTargetTime = DateTime.Now.AddSeconds(mTimeDistance);
            }
        }
        else
        {
            mRealStartTime = 0;
            mRealTargetTime = 0;
            mCurFrame = 0;
            mUpdate = false;
            mCallback = null;
            mUserData = null;
            TickManager.instance.RemoveTick(this);
            
        }
    }
}
