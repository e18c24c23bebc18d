/*
 * Tracks the player's level index, stored in PlayerPrefs, and maps it to a Level. Indices first
 * walk the configured linear list and then cycle through the loop list without end. The per-level
 * flags are stored under keys suffixed with the index, so each level gets fresh values.
 * CompleteGame and JumpToPreLevel change the index through its setter, which saves it and
 * reselects the level.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager
{
	public static LevelManager sInstance;
	public static LevelManager instance
	{
		get
		{
			// The constructor assigns sInstance, so the first access builds and stores the manager
			// and later accesses reuse it.
			return sInstance ?? new LevelManager ();
		}
	}
	private int mLevelIndex;
	public int levelIndex
	{
		get
		{
			return mLevelIndex; 
		}
		private set
		{
			mLevelIndex = value;
			PlayerPrefs.SetInt ("levelIndex", value);
			PlayerPrefs.Save ();
            // Reselects the level after the index changes, so `level` always matches the saved
            // index.
            ResetLevel();
		}
	}

    public Level level { get; private set; }
    public int currentLevelfailedTimes
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("failedTimes_{0}", levelIndex), 0);
        }
        set
        {
            PlayerPrefs.SetInt(string.Format("failedTimes_{0}", levelIndex), value);
            PlayerPrefs.Save();

       
        }
    }
    public bool hasShowUnlockWeapon
    {
        get { return PlayerPrefs.GetInt(string.Format("hasShowUnlockWeapon_{0}", levelIndex), 0) == 1; }
        set
        {
            PlayerPrefs.SetInt(string.Format("hasShowUnlockWeapon_{0}", levelIndex), value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    public bool hasShowWeaponRecommend
    {
        get { return PlayerPrefs.GetInt(string.Format("hasShowWeaponRecommend{0}", levelIndex), 0) == 1; }
        set
        {
            PlayerPrefs.SetInt(string.Format("hasShowWeaponRecommend{0}", levelIndex), value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }




    private List<Level> mLevels;
    private List<Level> mLoopLevels;
	private LevelManager ()
	{
		sInstance = this;
		mLevels = new List<Level> ();
		mLoopLevels = new List<Level> ();
        mLevelIndex = PlayerPrefs.GetInt("levelIndex", 0);


        foreach (var item in GameManager.config.levelList)
        {
            mLevels.Add (new Level (item));
        }
        foreach (var item in GameManager.config.loopLevelList)
        {
            mLoopLevels.Add (new Level (item));
        }
        // Links the middle levels to their neighbours. The first level's next link and the last
        // level's link into the loop list are set separately below.
        for (int i = 1,max = mLevels.Count - 1; i < max; ++i) 
        {
			mLevels [i].next = mLevels [i + 1];
			mLevels [i].last = mLevels [i - 1];
		}
		mLevels [0].next = mLevels [1];
		mLevels [mLevels.Count - 1].next = mLoopLevels [0];
		for (int i = 0,max = mLoopLevels.Count - 1; i < max; ++i) {
			mLoopLevels [i].next = mLoopLevels [i + 1];
		}
		// Closing the loop list into a ring keeps `next` defined past the end of the linear
		// levels.
		mLoopLevels [mLoopLevels.Count - 1].next = mLoopLevels [0];

        ResetLevel();
	}

    private void ResetLevel()
    {
        if (mLevelIndex < mLevels.Count)
        {
            level = mLevels[mLevelIndex];
        }
        else
        {
            // With 10 linear and 3 loop levels, index 14 gives (14-10)%3 = 1, which is the second
            // loop level.
            level = mLoopLevels[(mLevelIndex - mLevels.Count) % mLoopLevels.Count];
        }
    }
	public void CompleteGame()
	{
		++levelIndex;
	}
	public void JumpToPreLevel()
	{
		// Stops the index from going below zero.
		if (levelIndex == 0)
			return;
		--levelIndex;
	}
}
