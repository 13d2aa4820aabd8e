/*
 * Holds one achievement's definition and progress and works out its state from saved player data.
 * GetByType looks an entry up in CoreData's achievement list, and CheckTypes re-evaluates locked
 * entries and opens a popup on a fresh unlock. UpdateStatus computes current and status per type
 * from best scores, stars, unlocked songs, balls, themes or PlayerPrefs counters. Within this
 * class, status is written only through SetStatus, which saves it under PRE_STATUS plus the type
 * name and refreshes the home badge. The diamond reward is read from remote config by type name.
 */
using System;
using UnityEngine;
using Firebase.RemoteConfig;

[Serializable]
public class AchievementObj
{
    public AchievementType type;

    /// <summary>
    /// Prefix of the PlayerPrefs key for the saved status, for example "achie_RETRY_50".
    /// </summary>
    public static string PRE_STATUS = "achie_";

    public Sprite icon;

    [HideInInspector]
    public int diamond;

    [HideInInspector]
    public AchievementStatus status;

    /// <summary>
    /// Target count. For star, song, ball and theme types, 0 means the full count, which
    /// UpdateStatus fills in.
    /// </summary>
    public int value;

    /// <summary>
    /// Progress toward value; it is set equal to value once the target is reached.
    /// </summary>
    [HideInInspector]
    public int current;

    /// <summary>
    /// Linear search that returns the first entry with the type, or null when none matches.
    /// </summary>
    public static AchievementObj GetByType(AchievementType stype)
    {
        for(int i = 0; i < CoreData.instance.achievementList.Count; i++)
        {
            if(CoreData.instance.achievementList[i].type == stype)
            {
                return CoreData.instance.achievementList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Walks the array from last to first. It forces a recompute only for LOCK entries, because
    /// UpdateStatus otherwise keeps the saved status.
    /// </summary>
    public static void CheckTypes(AchievementType[] types)
    {
        for (int i = types.Length - 1; i >= 0; i--)
        {
            AchievementObj obj = GetByType(types[i]);
            if (obj.status == AchievementStatus.LOCK)
            {
                obj.UpdateStatus(true);
                if (obj.status == AchievementStatus.UNLOCK)
                {
                    // The static instance keeps a second popup from opening. Song and ball unlocks
                    // never open one.
                    if (AchievementPopUp.instance == null
                        && (!obj.type.ToString().Contains("UNLOCK_SONG") && !obj.type.ToString().Contains("UNLOCK_BALL")))
                    {
                        AchievementPopUp.instance = Util.ShowPopUp("AchievementPopUp").GetComponent<AchievementPopUp>();
                        AchievementPopUp.instance.SetObj(obj);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only for UNLOCK_SONG_5 or UNLOCK_SONG_10 whose value equals the remote
    /// Unlock_NewChallenge number; for example, remote 5 and value 5 give true.
    /// </summary>
    public bool isNewChallenge()
    {
        return ((type == AchievementType.UNLOCK_SONG_5 || type == AchievementType.UNLOCK_SONG_10)
            && value == RemoteCfg.GetInt(RemoteCfg.Key.Unlock_NewChallenge));
    }

    /// <summary>
    /// Recomputes status only when nothing is saved yet (NONE) or when forced. A RECEIVED status is
    /// never recomputed. current is set to the progress and is capped at value once reached.
    /// </summary>
    public void UpdateStatus(bool forceChange = false)
    {
        // With no saved entry, GetInt returns 0 and the cast yields the enum's value 0.
        AchievementStatus lastStatus = (AchievementStatus)PlayerPrefs.GetInt(PRE_STATUS + type.ToString(), 0);
        // When neither condition holds, the saved status is re-saved unchanged and current is not
        // touched.
        if (lastStatus == AchievementStatus.NONE || forceChange)
        {
            if (lastStatus != AchievementStatus.RECEIVED)
            {
                switch (type)
                {
                    case AchievementType.LOGIN_1ST:
                        // LOGIN_1ST goes straight to RECEIVED when the "bonus_fb_login" flag is 1
                        // and otherwise stays LOCK; this method never gives it UNLOCK.
                        if (PlayerPrefs.GetInt("bonus_fb_login", 0) == 1)
                        {
                            lastStatus = AchievementStatus.RECEIVED;
                            current = 1;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.SCORE_100:
                    case AchievementType.SCORE_250:
                    case AchievementType.SCORE_500:
                    case AchievementType.SCORE_1000:
                        // Example: with value 250 and best scores of 120 and 200, current becomes
                        // 200 and the status is LOCK.
                        if (IsReachScore(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.STARS_1:
                        // A value of 0 is replaced by the number of songs, making the target every
                        // song.
                        if (value == 0)
                            value = RemoteFilesData.instance.songList.Count;
                        
                        if (IsReachStars(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.STARS_10:
                        if (value == 0)
                            value = RemoteFilesData.instance.songList.Count;

                        if (IsReachStars(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.STARS_ALL:
                        if (value == 0)
                            value = RemoteFilesData.instance.songList.Count;

                        if (IsReachStars(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.UNLOCK_SONG_5:
                        if (value == 0)
                            value = RemoteFilesData.instance.songList.Count;

                        if (IsReachUnlocks(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.UNLOCK_SONG_10:
                        if (value == 0)
                            value = RemoteFilesData.instance.songList.Count;

                        if (IsReachUnlocks(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.UNLOCK_SONG_ALL:
                        if (value == 0)
                            value = RemoteFilesData.instance.songList.Count;

                        if (IsReachUnlocks(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.UNLOCK_BALL_5:
                        if (value == 0)
                            value = CoreData.instance.ballGradient.Length;

                        if (IsReachBalls(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.UNLOCK_BALL_10:
                        if (value == 0)
                            value = CoreData.instance.ballGradient.Length;

                        if (IsReachBalls(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.UNLOCK_BALL_ALL:
                        if (value == 0)
                            value = CoreData.instance.ballGradient.Length;

                        if (IsReachBalls(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.UNLOCK_THEME_2:
                        // Defaults to 5, matching the five theme indices that IsReachThemes
                        // checks.
                        if (value == 0)
                            value = 5;

                        if (IsReachThemes(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;

                    case AchievementType.UNLOCK_THEME_ALL:

                        if (value == 0)
                            value = 5;

                        if (IsReachThemes(value, out current))
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;
                    case AchievementType.RETRY_50:
                        // Retry count saved under "retry"; RETRY_100 reads the same counter.
                        current = PlayerPrefs.GetInt("retry", 0);
                        if (current >= value)
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;

                        }
                        break;

                    case AchievementType.RETRY_100:
                        current = PlayerPrefs.GetInt("retry", 0);
                        if (current >= value)
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;

                        }
                        break;

                    case AchievementType.REVIVE_20:
                        current = PlayerPrefs.GetInt("revive", 0);
                        if (current >= value)
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;

                        }
                        break;

                    case AchievementType.REVIVE_50:
                        current = PlayerPrefs.GetInt("revive", 0);
                        if (current >= value)
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;

                        }
                        break;

                    case AchievementType.HIGHEST_SCORE:
                        current = PlayerPrefs.GetInt("istop1", 0);
                        if (current >= value)
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;

                        }
                        break;

                    case AchievementType.PERFECT_10:
                        current = PlayerPrefs.GetInt("perfect_count", 0);
                        if (current >= value)
                        {
                            current = value;
                            lastStatus = AchievementStatus.UNLOCK;
                        }
                        else
                        {
                            lastStatus = AchievementStatus.LOCK;

                        }
                        break;

                    // Types without a rule here stay LOCK.
                    default:
                        {
                            lastStatus = AchievementStatus.LOCK;
                        }
                        break;
                }
            }
        }

        // New challenges skip UNLOCK and go straight to RECEIVED, so no diamond claim is offered
        // for them.
        if (isNewChallenge() && lastStatus == AchievementStatus.UNLOCK)
        {
            lastStatus = AchievementStatus.RECEIVED;
        }
        // The status is saved even when unchanged, which also refreshes the badge.
        SetStatus(lastStatus);
    }

    public void SetStatus(AchievementStatus status)
    {
        this.status = status;
        PlayerPrefs.SetInt(PRE_STATUS + type.ToString(), (int)status);
        // The badge is refreshed only while a HomeManager instance exists.
        if(HomeManager.instance != null)
            HomeManager.instance.UpdateBadgeCount();
    }

    public void SetType(AchievementType type)
    {
        this.type = type;
    }

    /// <summary>
    /// Returns true at the first song whose best score reaches the threshold. Otherwise current
    /// ends as the highest best score seen below it, or 0 if there are no songs.
    /// </summary>
    bool IsReachScore(int score, out int current)
    {
        current = 0;
        foreach (Item item in RemoteFilesData.instance.songList.Values)
        {
            int s = CoreData.GetBestScore(item.path);
            if(s >= score)
            {
                return true;
            }
            else if(s > current)
            {
                current = s;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts songs with a best of at least 3 stars and stops as soon as the count is reached. For
    /// example, count 10 with 7 such songs returns false with current 7.
    /// </summary>
    bool IsReachStars(int count, out int current)
    {
        current = 0;
        foreach (Item item in RemoteFilesData.instance.songList.Values)
        {
            if (CoreData.GetBestStars(item.path) >= 3)
            {
                current++;
                if (current == count)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts songs whose type resolves to OPEN, stopping at count.
    /// </summary>
    bool IsReachUnlocks(int count, out int current)
    {
        current = 0;
        foreach (Item item in RemoteFilesData.instance.songList.Values)
        {
            if (CoreData.GetSongType(item.path, item.type) == SONGTYPE.OPEN)
            {
                current++;
                if (current == count)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks every index of ballGradient; count is reachable only if it does not exceed that
    /// length.
    /// </summary>
    bool IsReachBalls(int count, out int current)
    {
        current = 0;
        for(int i = 0; i < CoreData.instance.ballGradient.Length; i++)
        {
            if (CoreData.IsOpenBall(i))
            {
                current++;
                if (current == count)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks the fixed theme indices 0 to 4, so a count above 5 can never return true.
    /// </summary>
    bool IsReachThemes(int count, out int current)
    {
        current = 0;
        for (int i = 0; i < 5; i++)
        {
            if (CoreData.IsOpenTheme(i))
            {
                current++;
                if (current == count)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void UpdateDiamondFromRemote()
    {
        try
        {
            // Enum.Parse throws when no key named "Diamond_" plus the type exists, which sends
            // control to the catch.
            RemoteCfg.Key key = (RemoteCfg.Key)Enum.Parse(typeof(RemoteCfg.Key), "Diamond_" + type.ToString());
            diamond = RemoteCfg.GetInt(key);
        }
        catch(Exception e)
        {
            Debug.LogError("Invalid: " + "Diamond_" + type.ToString());
            // A missing key falls back to 10 diamonds.
            diamond = 10;
        }
    }
}
