/*
 * Rating prompt that stores the player's choice under the RateLater preference and decides when to
 * show itself. RateLater counts deferrals, and DontAsk sets it to 99. CheckAndOpenRate opens the
 * pop-up only while that count is 0 or 1 and the play count has reached RateAtPlayCount.
 */
using UnityEngine;

public class RateUs : PopupUI
{
    private void Start()
    {
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.RATE_US);
    }

    public void DontAsk()
    {
        // 99 is neither 0 nor 1, so CheckAndOpenRate will not show the prompt again.
        PlayerPrefs.SetInt("RateLater", 99);
        Close();
    }

    public void Rate()
    {
        Util.RateUs();
        Close();
    }

    public void RateLater()
    {
        PlayerPrefs.SetInt("RateLater", PlayerPrefs.GetInt("RateLater", 0) + 1);
        Close();
    }

    public static void CheckAndOpenRate()
    {
        // At count 0 an open song's best score must exceed RateAtScore; at count 1 it must exceed
        // RateAtScore plus 100, e.g. with RateAtScore 500 the second prompt needs 601 or more.
        bool rate025stars = PlayerPrefs.GetInt("RateLater", 0) == 0;
        bool rateMore = PlayerPrefs.GetInt("RateLater", 0) == 1;
        if (PlayerPrefs.GetInt("PlayCount", 0) >= RemoteCfg.GetInt(RemoteCfg.Key.RateAtPlayCount))
        {
            if (rate025stars || rateMore)
            {
                foreach(Item song in RemoteFilesData.instance.songList.Values)
                {
                    if(CoreData.GetSongType(song.path, song.type) != SONGTYPE.OPEN)
                    {
                        continue;
                    }
                    int bestScore = PlayerPrefs.GetInt("bestscore" + song.path);
                    if ((bestScore > RemoteCfg.GetInt(RemoteCfg.Key.RateAtScore) && rate025stars) ||
                        (bestScore > RemoteCfg.GetInt(RemoteCfg.Key.RateAtScore) + 100 && rateMore))
                    {
                        Util.ShowPopUp("RateUs");
                        // Stops at the first qualifying song, so one call opens the pop-up at most
                        // once.
                        break;
                    }
                }
            }
        }
    }
}
