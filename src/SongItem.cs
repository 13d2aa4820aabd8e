/*
 * Shows one song row in a list and acts on it according to its SONGTYPE. SetSong fills in the
 * name, background, price, stars or buttons, and ItemClick then plays the song, shows a reward ad
 * or spends diamonds. The static diskAnimPlaying and loadingImg are shared by every row, so that
 * one row previews music at a time: ItemPlaySong stops the previous row's disk and swaps its Play
 * and Pause icons. Rows with a rank panel subscribe to CoreUser's friend-loaded event in Awake to
 * refresh their rank, and unsubscribe in OnDestroy. SetSong calls OnEnable and FriendLoaded itself
 * to redraw a reused row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Purchasing;

public class SongItem : MonoBehaviour
{
    public Text nameText;
    public Text bestScoreText;

    public Text priceText;


    public GameObject rankPanel;


    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    public string songID = string.Empty;

    /// <summary>
    /// Set only for LOCK rows, so any other type keeps 0 when it reaches ItemClick's default
    /// branch.
    /// </summary>
    private int price = 0;

    /// <summary>
    /// Stays LOCK until SetSong assigns the real type.
    /// </summary>
    public SONGTYPE type = SONGTYPE.LOCK;

    public Animation diskAnim;
    /// <summary>
    /// Shared by all rows: the disk animation currently playing, or null when none is playing.
    /// </summary>
    public static Animation diskAnimPlaying;

    private CoreUser.FriendLoadedHandler handler;

    /// <summary>
    /// Shared by all rows: the Loading object of the row whose preview started last.
    /// </summary>
    public static GameObject loadingImg;

    // Use this for initialization
    void Awake()
    {
        if (rankPanel != null && CoreUser.instance != null) 
		{
			Subscribe (CoreUser.instance);
            FriendLoaded();
        }
    }



    /// <summary>
    /// Shows the rank on OPEN rows only. It shows "--" when friends are not loaded, there is no
    /// user, the best score is 0, or GetMyRank returns 0 or less.
    /// </summary>
    void FriendLoaded()
    {
        if (type == SONGTYPE.OPEN)
        {
            long rank = 0;
            if(CoreUser.instance.loadedFriend && CoreUser.instance.user != null && CoreData.GetBestScore(songID) > 0)
            {
                rank = CoreUser.instance.user.GetMyRank(Util.SongToBoardId(songID));
            }
            rankPanel.transform.Find("Text").GetComponent<Text>().text =  rank <= 0 ? "--" : rank.ToString();
        }
    }
    void OnDestroy()
    {
        if (rankPanel != null && CoreUser.instance != null)
        {
            CoreUser.instance.onFriendLoaded -= handler;
        }
    }

	public void Subscribe(CoreUser coreUser){
        handler = new CoreUser.FriendLoadedHandler(FriendLoaded);
		coreUser.onFriendLoaded += handler;
	}

    /// <summary>
    /// If some row's disk is recorded as playing, that animation is replayed. Otherwise, the row
    /// whose songID matches the current song starts its own disk, records it as playing and shows
    /// Pause instead of Play.
    /// </summary>
    public void OnEnable()
    {
        if (diskAnimPlaying != null)
        {
            diskAnimPlaying.Play();
        }
        else if (songID == CoreData.instance.GetCurrentSong().path)
        {
            diskAnim.Play();
            diskAnimPlaying = diskAnim;
            if (diskAnim != null && diskAnim.transform.parent.Find("Pause") != null)
            {
                diskAnim.transform.parent.Find("Pause").gameObject.SetActive(true);
                diskAnim.transform.parent.Find("Play").gameObject.SetActive(false);
            }

        }

        if (type == SONGTYPE.OPEN)
        {
            int bestScore = CoreData.GetBestScore(songID);
            // A best score of 0 or below shows as "--".
            bestScoreText.text =  bestScore <= 0 ? "--" : bestScore.ToString();
        }


    }

    public void ItemClick()
    {
        switch (type)
        {
            case SONGTYPE.VIDEO:
                SoundManager.instance.PlayGameButton();
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, RemoteFilesData.instance.songList[songID].name, transform, true);
                break;
            case SONGTYPE.OPEN:
                // A local song whose file is missing shows its path in green in a message.
                // Otherwise gameplay starts and the home music stops.
                if (RemoteFilesData.instance.IsLocalSong(songID) == true && File.Exists(RemoteFilesData.instance.localSongList[songID].path) == false)
                {
                    Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("MISSING_SONG_FILE") + "\n<color='#00E031'>" + RemoteFilesData.instance.localSongList[songID].path + "</color>", (int)FUNC_MESSAGE.NONE);
                }
                else
                {
                    Util.GoToGamePlay(songID);
                    HomeManager.instance.groundMusic.StopMusic(false);
                }
                break;

            case SONGTYPE.PUSH:
                SoundManager.instance.PlayGameButton();
                // The first try is free while the best score is still 0, and the song id is
                // recorded in UnlockPushSong. Once a score exists, playing again goes through a
                // reward ad.
                if (CoreData.GetBestScore(songID) == 0)
                {
                    AnalyticHelper.FireString("PushNewSong_Try");
                    UnlockPushSong.songid = songID;
                    Util.GoToGamePlay(songID);
                }
                else
                {
                    AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, RemoteFilesData.instance.songList[songID].name, transform, true); 
                }
                break;
            default:
                // Handles every type not listed above, comparing the diamond balance against
                // price.
                if (CoreData.instance.GetDiamonds() >= price)
                {
                    SongList.instance.OpenSongAndPlay(transform, price);
                }
                else
                {
                   Util.ShowNeedMore(price, VIDEOREWARD.UNLOCKSONG, transform);
                }
                break;
        }
    }

    public void ShopPaySingle()
    {
        // Records the song before requesting product 7, the same product SetSong reads the PAY
        // price from.
        SongList.paySongID = songID;
        InAppPurchaser.instance.BuyProduct(7);
    }
    public void ShopPayPackage()
    {
        InAppPurchaser.instance.BuyProduct(6);
    }

    public void ItemPlaySong()
    {
        if (loadingImg != null)
        {
            loadingImg.SetActive(false);
        }
        // An active Play icon means this row is not playing, so the click starts it, and otherwise
        // it stops it.
        bool willPlay = diskAnim.transform.parent.Find("Play").gameObject.activeSelf;
        if( willPlay )
        {
            // Remembers this row's Loading object, so that the next press on any row hides it
            // first.
            loadingImg = diskAnim.transform.parent.Find("Loading").gameObject;

            HomeManager.instance.groundMusic.PlayMusicOnline(songID);

            diskAnim.Play();
            diskAnim.transform.parent.Find("Pause").gameObject.SetActive(true);
            diskAnim.transform.parent.Find("Play").gameObject.SetActive(false);


            // Stops the previously recorded row and restores its Play icon before this row becomes
            // the recorded one.
            if (diskAnimPlaying != null)
            {
                diskAnimPlaying.Stop();
                if (diskAnimPlaying.transform.parent.Find("Pause") != null)
                {
                    diskAnimPlaying.transform.parent.Find("Pause").gameObject.SetActive(false);
                    diskAnimPlaying.transform.parent.Find("Play").gameObject.SetActive(true);
                }
            }

            diskAnimPlaying = diskAnim;
        }
        else
        {
            HomeManager.instance.groundMusic.StopMusic(false);
            diskAnim.Stop();
            // Clearing the shared record means no other row replays this disk in OnEnable.
            diskAnimPlaying = null;
            diskAnim.transform.parent.Find("Pause").gameObject.SetActive(false);
            diskAnim.transform.parent.Find("Play").gameObject.SetActive(true);
        }
    }



    public void SetSong(SONGTYPE songType, Item item)
    {
        type = songType;
        songID = item.path;


        nameText.text = item.name;

        // A remote song's flag from 1 to stBgs.Length picks stBgs[flag - 1], so flag 2 uses
        // stBgs[1]. Local songs and flags outside that range keep the current sprite.
        if (RemoteFilesData.instance.IsLocalSong(songID) == false && RemoteFilesData.instance.songList[songID].flag > 0 && RemoteFilesData.instance.songList[songID].flag <= SongList.instance.stBgs.Length)
        {
            GetComponent<Image>().sprite = SongList.instance.stBgs[RemoteFilesData.instance.songList[songID].flag - 1];
        }

        if (songType == SONGTYPE.LOCK)
        {
            price = item.diamonds;
            priceText.text = price.ToString();
        }
        else if (songType == SONGTYPE.OPEN)
        {
            // All three stars are hidden first and then shown up to the count, so 2 shows star1
            // and star2 only.
            int bestStars = CoreData.GetBestStars(songID);

            star1.SetActive(false);
            star2.SetActive(false);
            star3.SetActive(false);

            if (bestStars >= 1)
            {
                star1.SetActive(true);
            }
            if (bestStars >= 2)
            {
                star2.SetActive(true);
            }

            if (bestStars >= 3)
            {
                star3.SetActive(true);
            }
        }
        else if (songType == SONGTYPE.PUSH)
        {
            // Shows VideoButton once the song has a score, otherwise TryButton. This matches the
            // two PUSH cases in ItemClick.
            int bestScore = CoreData.GetBestScore(songID);

            if (bestScore > 0)
            {
                transform.Find("VideoButton").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("TryButton").gameObject.SetActive(true);
            }

        }
        else if (songType == SONGTYPE.PAY)
        {
            // If product 7 is not available, priceText keeps whatever it showed before.
            Product product = InAppPurchaser.instance.GetProduct(7);
            if (product != null)
            {
                priceText.text = product.metadata.localizedPrice.ToString() + "\n VND";
            }
        }

        


        // Refreshes the disk state and best score for the new song, since OnEnable does not run
        // again on a row that is already active, and the rank, which Awake set before the type.
        OnEnable();
        if (rankPanel != null && CoreUser.instance != null)
        {
            FriendLoaded();
        }
    }

    public void ShowBoard() 
	{
        // Opens the leaderboard for this song's board id, passing the stored best score.
        LeaderBoardUI.instance.ShowBoard(Util.SongToBoardId(songID), CoreData.GetBestScore(songID));
    }

    public void ShowDetails_Click()
    {
        SoundManager.instance.PlayGameButton();
        GameObject popup = Util.ShowPopUp("SongDetails");
        // Looks the song up in localSongList rather than songList.
        popup.GetComponent<SongDetails>().SetSong(RemoteFilesData.instance.localSongList[songID]);
    }
}
