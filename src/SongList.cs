/*
 * Builds and maintains the scrolling song list: an optional album purchase row, an upload button
 * row, the player's local songs, then every remote song with a row prefab picked by its current
 * SONGTYPE. BuidListNew is the single rebuild path. It walks those groups top to bottom, advancing
 * the shared positionY cursor by itemHeight per row and placing each row at startY minus that
 * cursor, then sizes the scroll container to fit. Purchase callbacks, push scheduling, row
 * replacement when a song is opened, and the upload flow (permission check, then file selector
 * popup) all feed back into this list through the static instance and the items dictionary keyed
 * by song path.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Stores;

public class SongList : MonoBehaviour
{
    /// <summary>
    /// Remote song rows keyed by item path; a row is reused on rebuild only when its SongItem type
    /// still matches the song's current type.
    /// </summary>
    public Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();
    /// <summary>
    /// Number of local songs that can be added for free before the video or diamond options take
    /// over in ShowUploadButton.
    /// </summary>
    public static int freeAdding = 1;
    /// <summary>
    /// Set in Awake; the static purchase callbacks use it to update the visible list, and skip that
    /// when it is null.
    /// </summary>
    public static SongList instance;
    public RectTransform container;
    /// <summary>
    /// Row templates, one per song type, plus the up-scroll button; clones are parented under
    /// openedItem's parent, so all rows share that container.
    /// </summary>
    public GameObject openedItem, upButton, lockedItem, videoItem, pushItem, payItem, stAlbumItem;
    [HideInInspector]
    public Transform currentTransform;
    public GameObject localItem;
    public Dictionary<string, GameObject> localItems = new Dictionary<string, GameObject>();
    /// <summary>
    /// Running vertical offset of the next row during a rebuild; ShowUploadButton also reads and
    /// advances it.
    /// </summary>
    private float positionY;
    /// <summary>
    /// Vertical spacing in UI units between consecutive rows.
    /// </summary>
    public static float itemHeight = 101;
    /// <summary>
    /// Anchored y of the openedItem template, taken as the top of the list; every row is placed at
    /// startY minus its offset.
    /// </summary>
    private float startY;
    private Item importingSong;
    [HideInInspector]
    public int buttonType;
    /// <summary>
    /// Id of the song being bought singly; ShopPaySingleCompleted reads it once the purchase
    /// finishes.
    /// </summary>
    public static string paySongID = string.Empty;
    private const string STORAGE_PERMISSION = "android.permission.READ_EXTERNAL_STORAGE";
    public Sprite[] stBgs;
    GameObject button1;
    GameObject button2;
    GameObject button3;
    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
        // Must run before BuidListNew, because DelayUpdate positions rows relative to startY.
        startY = openedItem.GetComponent<RectTransform>().anchoredPosition.y;
        // The three upload buttons are siblings of the localItem template; ShowUploadButton shows
        // exactly one of them.
        button1 = localItem.transform.parent.Find("Button1").gameObject;
        button2 = localItem.transform.parent.Find("Button2").gameObject;
        button3 = localItem.transform.parent.Find("Button3").gameObject;
        Util.UpdateBannerContent(transform);
        BuidListNew();
    }

    public static void ShopPaySingleCompleted()
    {
        // Only a non-empty id that is present in the remote list is opened; anything else leaves
        // data and UI untouched.
        if(!string.IsNullOrEmpty(paySongID) && RemoteFilesData.instance.songList.ContainsKey(paySongID))
        {
            CoreData.instance.SetOpenSong(paySongID);
        }
        else return;
        // Data is already updated above; the visible row is swapped only when the list exists and
        // holds a live row for the song.
        if(instance!=null && instance.items.ContainsKey(paySongID) && instance.items[paySongID]!=null)
        {
            instance.OpenSong(instance.items[paySongID].transform, 0);
        }
    }

    public static void ShopPayPackageCompleted()
    {
        // Opens every song declared PAY that is still PAY, then rebuilds so each row is recreated
        // with the opened prefab.
        foreach(Item item in RemoteFilesData.instance.songList.Values)
        {
            if(item.type == SONGTYPE.PAY.ToString())
            {
                SONGTYPE type = CoreData.GetSongType(item.path, item.type);
                if(type == SONGTYPE.PAY)
                {
                    CoreData.instance.SetOpenSong(item.path);
                }
            }
        }
        if(instance!=null)
            instance.BuidListNew();
    }

    /// <summary>
    /// Destroys all row objects and empties both song collections in RemoteFilesData; the items and
    /// localItems dictionaries keep their keys.
    /// </summary>
    public void ClearAllItems()
    {
        foreach(GameObject go in localItems.Values)
        {
            Destroy(go);
        }
        foreach(GameObject go in items.Values)
        {
            Destroy(go);
        }
        RemoteFilesData.instance.songList.Clear();
        RemoteFilesData.instance.localSongList.Clear();
    }

    public void BuidListNew()
    {
        // Scroll back to the top and restart the row cursor at 0 before any row is placed.
        container.anchoredPosition = Vector2.zero;
        positionY = 0;

        bool hasAlbumIAP = false;
        int albumIAPSongCount = 0;
        // The album row appears only while no song declared PAY has been opened. For example,
        // three PAY songs all still locked give a row reading 3; if any one of them is OPEN, the
        // loop stops and the row is hidden.
        foreach(Item item in RemoteFilesData.instance.songList.Values)
        {
            if(item.type == SONGTYPE.PAY.ToString())
            {
                SONGTYPE type = CoreData.GetSongType(item.path, item.type);
                if(type == SONGTYPE.OPEN)
                {
                    hasAlbumIAP = false;
                    break;
                }
                else
                {
                    hasAlbumIAP = true;
                    albumIAPSongCount++;
                }
            }
        }
        if(hasAlbumIAP)
        {
            DelayUpdate(stAlbumItem, positionY);
            SongItem albumItem = stAlbumItem.GetComponent<SongItem>();
            albumItem.bestScoreText.text = albumIAPSongCount.ToString() + " Bài hát";
            // Product 6 supplies the album price; when it is null the price text keeps whatever it
            // already showed.
            UnityEngine.Purchasing.Product product = InAppPurchaser.instance.GetProduct(6);
            if(product!= null)
            {
                albumItem.priceText.text = product.metadata.localizedPrice.ToString() + "\n VND";
            }
            positionY += itemHeight;
        }
        else
        {
            stAlbumItem.SetActive(false);
        }

        #region localsong
        Dictionary<string, Item> localSongs = RemoteFilesData.instance.localSongList;
        
        // Local rows are always rebuilt from scratch rather than reused.
        foreach(GameObject go in localItems.Values)
        {
            Destroy(go);
        }
        localItems.Clear();
        // Places the upload button row first, so local songs start one itemHeight below it.
        ShowUploadButton();
        foreach (Item item in localSongs.Values)
        {
            SONGTYPE songtype = CoreData.GetSongType(item.path, item.type);
            GameObject si = Instantiate(localItem);

            si.GetComponent<SongItem>().SetSong(songtype, item);
            si.transform.SetParent(openedItem.transform.parent, false);
            DelayUpdate(si, positionY);
            localItems[item.path] = si;
            positionY += itemHeight;
        }
        #endregion
        Dictionary<string, Item> songs = RemoteFilesData.instance.songList;
        //check push
        bool checkPush = false;
        // Stores when the last new-song push happened; the interval in days comes from RemoteCfg
        // PushNewSongDate.
        string lastPushTime = PlayerPrefs.GetString("first_open_time");
        string appName = Application.productName;
        string title = LocalizationManager.instance.GetLocalizedValue("PUSH_5");
        bool rescheduleReminder = false;
        if (string.IsNullOrEmpty(lastPushTime))
        {
            PlayerPrefs.SetString("first_open_time", DateTime.Now.ToString());
            // Delay in seconds is 86400 times the interval in days, so an interval of 2 schedules
            // notification id 5 after 172800 seconds.
            UTNotifications.Manager.Instance.ScheduleNotification((int)(3600.0f * 24.0f * RemoteCfg.GetFloat(RemoteCfg.Key.PushNewSongDate)), appName, title, 5);
        }
        else
        {
            // When more than the interval has passed, this rebuild may reveal one hidden song and
            // reschedule the reminder.
            if (DateTime.Parse(lastPushTime) < DateTime.Now.AddHours(-24.0f * RemoteCfg.GetFloat(RemoteCfg.Key.PushNewSongDate)))
            {
                checkPush = true;
                rescheduleReminder = true;
            }
        }
        
        foreach(Item item in songs.Values)
        {
            SONGTYPE out_type = CoreData.GetSongType(item.path, item.type);

            #region newsong

            // Hidden songs are skipped unless a push is due. The first hidden song becomes PUSH,
            // is saved under its path in PlayerPrefs, and the list scrolls to it after 0.7 s.
            // Clearing checkPush limits this to one song per rebuild.
            if (out_type == SONGTYPE.HIDE)
            {
                if (checkPush)
                {
                    StartCoroutine(ScrollToAnchoredPosition(0.7f, Vector2.up * positionY));
                    out_type = SONGTYPE.PUSH;
                    PlayerPrefs.SetString(item.path, out_type.ToString());
                    PlayerPrefs.SetString("first_open_time", DateTime.Now.ToString());
                    checkPush = false;
                }else
                {
                    // The next hidden song after the revealed one cancels and reschedules reminder
                    // 5 and resets the timestamp. If only one hidden song exists, the reminder is
                    // left as it was.
                    if (rescheduleReminder)
                    {
                        UTNotifications.Manager.Instance.CancelNotification(5);
                        UTNotifications.Manager.Instance.ScheduleNotification((int)(3600.0f * 24.0f * RemoteCfg.GetFloat(RemoteCfg.Key.PushNewSongDate)), appName, title, 5);
                        PlayerPrefs.SetString("first_open_time", DateTime.Now.ToString());
                        rescheduleReminder = false;
                    }
                    continue;
                }
            }
            // The song the player arrived from an unlock push for gets a popup, an immediate
            // scroll to its row, and an analytics event.
            if (UnlockPushSong.songid == item.path)
            {
                Util.ShowPopUp("UnlockPushSong");
                StartCoroutine(ScrollToAnchoredPosition(0.0f, Vector2.up * positionY));
                AnalyticHelper.FireString("PushNewSong");
            }

            #endregion

            GameObject si = null;
            // A row whose type changed (for example PAY to OPEN) is destroyed and recreated from
            // the matching template, since each type uses its own prefab.
            if (items.ContainsKey(item.path) && items[item.path] != null)
            {
                if (items[item.path].GetComponent<SongItem>().type == out_type)
                {
                    si = items[item.path];
                }
                else
                {
                    Destroy(items[item.path]);
                }
            }
            if (si == null)
            {
                switch(out_type)
                {
                    case SONGTYPE.VIDEO:
                        si = Instantiate(videoItem);
                        break;
                    case SONGTYPE.OPEN:
                        si = Instantiate(openedItem);
                        break;
                    case SONGTYPE.PAY:
                        si = Instantiate(payItem);
                        break;
                    case SONGTYPE.PUSH:
                        si = Instantiate(pushItem);
                        break;
                    // Every type without its own template, such as locked ones, falls back to
                    // lockedItem.
                    default:
                        si = Instantiate(lockedItem);
                        break;
                }
            }
            si.GetComponent<SongItem>().SetSong(out_type, item);
            si.transform.SetParent(openedItem.transform.parent, false);
            DelayUpdate(si, positionY);
            items[item.path] = si;
            positionY += itemHeight;
        }
        // The 450 units of extra height leave scroll room below the last row.
        container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, positionY + 450);
        ScrollChange();
    }

    /// <summary>
    /// Positions immediately, with no delay: it optionally activates the row and sets its anchored
    /// y to startY minus y. For example, startY -50 and y 202 give -252.
    /// </summary>
    void DelayUpdate(GameObject item, float y, bool active = true)
    {
        if (item != null)
        {
            if (active) item.SetActive(true);
            RectTransform itemRec = item.GetComponent<RectTransform>();
            itemRec.anchoredPosition = Vector2.up * (startY - y);
        }
    }

    void ShowUploadButton()
    {
        // Buttons 1 and 2 are positioned without being activated, because the branch below decides
        // which one is visible.
        DelayUpdate(button1, positionY, false);
        DelayUpdate(button2, positionY, false);
        // With freeAdding 1 and a Video_LocalSong value of 2: 0 local songs show button1 if free
        // adding is on; 1 or 2 show button2; 3 or more show button3, but fall back to button2
        // while diamonds are below the upload price.
        if (RemoteFilesData.instance.localSongList.Count < freeAdding && Configuration.FreeAddSongIsOn())
        {
            button1.SetActive(true);
            button2.SetActive(false);
            button3.SetActive(false);
        }
        else
        if (RemoteFilesData.instance.localSongList.Count < freeAdding + RemoteCfg.GetInt(RemoteCfg.Key.Video_LocalSong)
            || CoreData.instance.GetDiamonds() < RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song))
        {
            button1.SetActive(false);
            button2.SetActive(true);
            button3.SetActive(false);

        }
        else
        {
            DelayUpdate(button3, positionY, false);
            button1.SetActive(false);
            button2.SetActive(false);
            button3.SetActive(true);
            button3.transform.Find("Icon/Text").GetComponent<Text>().text = RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song).ToString();
        }
        // One row height is reserved whichever button shows.
        positionY += itemHeight;

    }


    public void ScrollChange()
    {
        Vector2 position = container.anchoredPosition;
        // Past 350 units of scroll, the up button slides in from local y 100 to 0 over 0.3 s, but
        // only when it was hidden, so the tween is not restarted on every scroll event.
        if(position.y > 350)
        {
            if(upButton.activeSelf == false)
            {
                Vector3 lpos = upButton.transform.localPosition;
                lpos.y = 100;
                upButton.transform.localPosition = lpos;
                iTween.MoveTo(upButton, iTween.Hash("y", 0, "time", 0.3f, "delay", 0.0f, "easetype", "easeOutExpo", "islocal", true)); ;
                upButton.SetActive(true);
            }
        }
        else
        {
            upButton.SetActive(false);
        }
        // Past 250 units, the video diamond button is drawn on top and tracks the scroll at -50
        // minus the container y. For example, a scroll of 400 puts it at -450; otherwise it rests
        // at -300.
        if(position.y >250)
        {
            HomeManager.instance.videoDiamondButton.transform.SetAsLastSibling();
            HomeManager.instance.videoDiamondButton.transform.localPosition = Util.SetPositionY(HomeManager.instance.videoDiamondButton.transform.localPosition, -50 - container.anchoredPosition.y);
        }else
        {
            HomeManager.instance.videoDiamondButton.transform.localPosition = Util.SetPositionY(HomeManager.instance.videoDiamondButton.transform.localPosition,-300);
        }
    }
    public void ScrollToTop()
    {
        StartCoroutine(ScrollToAnchoredPosition(0, Vector2.zero));
    }
    IEnumerator ScrollToAnchoredPosition(float delay, Vector2 destination)
    {
        // Stops the ScrollRect's inertia so it does not fight the animated position.
        transform.Find("ScrollView").GetComponent<ScrollRect>().StopMovement();
        yield return new WaitForSeconds(delay);
        float time = 0;
        float duration = 0.3f;
        Vector2 start = container.anchoredPosition;
        // Linear move over 0.3 s, advanced by frame time; afterwards the destination is assigned
        // explicitly.
        while(time < duration)
        {
            time += Time.deltaTime;
            container.anchoredPosition = Vector2.Lerp(start, destination, time / duration);
            yield return null;
        }
        container.anchoredPosition = destination;
    }
    public void ScrollToSong(string id)
    {
        if(items.ContainsKey(id) && items[id]!= null)
        {
            // Rows sit below startY, so delta is negative; Vector2.down flips it into a positive
            // scroll offset. A row 303 units below the top scrolls the container to y 303.
            float delta = items[id].transform.localPosition.y - startY;
            StartCoroutine(ScrollToAnchoredPosition(0.7f, Vector2.down * delta));
            // The song is opened at price 0 and then played.
            OpenSongAndPlay(items[id].transform, 0);
        }
    }
    public void ReloadSongs()
    {
        BuidListNew();
    }

    //disable facebook
    public void DisableFacebookButton()
    {
        // Hides the Facebook login option and rebuilds the list.
        Configuration.instance.showFacebookLogin = false;
        
        BuidListNew();
    }

    public void OpenSongAndPlay(Transform source, int price)
    {
        // The id is read first because OpenSong destroys the source row.
        string id = source.GetComponent<SongItem>().songID;
        OpenSong(source, price);
        Util.GoToGamePlay(id);
    }
    public void OpenSong(Transform source, int price)
    {
        string id = source.GetComponent<SongItem>().songID;
        // Records the song as opened at the given price before the row is replaced.
        CoreData.instance.SetOpenSong(id, price, true);
        GameObject si = Instantiate(openedItem);
        // The song is looked up in the remote list by id.
        si.GetComponent<SongItem>().SetSong(SONGTYPE.OPEN, RemoteFilesData.instance.songList[id]);
        si.SetActive(true);
        si.transform.SetParent(openedItem.transform.parent, false);
        // The new opened row takes the source row's place in the list and on screen.
        si.transform.localPosition = source.localPosition;
        // The dictionary now points at the new row, so later lookups by id find the opened row.
        items[id] = si;
        Destroy(source.gameObject);
    }

    public void OpenSongByID(string songId)
    {
        if (items.ContainsKey(songId) && items[songId] != null)
        {
            OpenSongAndPlay(items[songId].transform, 0);
        }
    }

    /// <summary>
    /// Type 1 goes straight to the permission check, type 2 shows a rewarded video, and any other
    /// value charges Price_Upload_Song diamonds or shows the need-more popup. The analytics click
    /// is logged in every case.
    /// </summary>
    public void UploadButton_Click(int type)
    {
        buttonType = type;
        SoundManager.instance.PlayGameButton();
        if(type == 1)
        {
            AskConfirmPermission();
        }
        else if (type == 2)
        {
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.UPLOADSONG);
        }
        else {
            if (CoreData.instance.GetDiamonds() >= RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song))
            {
                AskConfirmPermission();
            }
            else
            {
                Util.ShowNeedMore(RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song), VIDEOREWARD.UPLOADSONG);
            }
        }
        AnalyticHelper.ButtonClick(FIRE_EVENT.Button_PlayMySong);
    }

    public void AskConfirmPermission(float waitTime = 0)
    {
        // On Android without read-storage permission, a PermissionNeeded popup is shown instead of
        // the file selector.
        if (Application.platform == RuntimePlatform.Android && !AndroidPermissionsManager.IsPermissionGranted(STORAGE_PERMISSION))
        {
            Util.ShowPopUp("PermissionNeeded");
        }
        else
        {
            PrepareShowFileSelector(waitTime);
        }
    }

    public void PrepareShowFileSelector(float waitTime = 0)
    {
        StartCoroutine(ShowFileSelector(waitTime));
    }

    IEnumerator ShowFileSelector(float waitTime)
    {
        // A file selector already open blocks a second one; the new popup is registered as
        // FileSelector.instance right away.
        if (FileSelector.instance == null)
        {
            GameObject popup = Util.ShowPopUp("FileSelector");
            if (popup != null)
            {
                FileSelector.instance = popup.GetComponent<FileSelector>();
                yield return new WaitForSeconds(waitTime);
                
                if (Application.platform == RuntimePlatform.Android)
                {
                    if (!AndroidPermissionsManager.IsPermissionGranted(STORAGE_PERMISSION))
                    {
                        // If denial comes with never-ask-again, the first occurrence only sets a
                        // PlayerPrefs flag; a later one opens the app settings. The popup is then
                        // shown if granted and destroyed if not, and any PermissionNeeded popup is
                        // closed. An empty results array changes nothing.
                        AndroidPermissionsManager.RequestPermission(new string[] { STORAGE_PERMISSION }, new AndroidPermissionCallback((PermissionResult[] results) =>
                         {
                             bool wasOpenSettings = PlayerPrefs.GetInt("permission_neverAskAgain", 0) == 1;
                             
                             if(results.Length > 0)
                             {
                                 var result = results[0];
                                 if(result.neverAskAgain && !result.permissionGranted)
                                 {
                                     if(wasOpenSettings)
                                     {
                                         AndroidPermissionsManager.OpenAppSetting();                                         
                                     }
                                     else
                                     {
                                         PlayerPrefs.SetInt("permission_neverAskAgain", 1);
                                     }
                                 }
                                 if (popup != null)
                                 {
                                     if (result.permissionGranted)
                                     {
                                         popup.SetActive(true);
                                     }
                                     else
                                     {
                                         Destroy(popup);
                                     }
                                 }
                                 if (PermissionNeeded.instance != null)
                                 {
                                     PermissionNeeded.instance.Close();
                                 }
                             }
                             
                         }));
                    }
                    else
                    {
                        // Permission is already granted, so the selector is shown and any pending
                        // PermissionNeeded popup is closed.
                        if (popup != null)
                        {
                            popup.SetActive(true);
                        }
                        if (PermissionNeeded.instance != null)
                        {
                            PermissionNeeded.instance.Close();
                        }
                    }
                }
                else
                {
                    // Other platforms need no permission and show the selector directly.
                    if (popup != null)
                    {
                        popup.SetActive(true);
                    }
                }
            }
        }
    }

}
