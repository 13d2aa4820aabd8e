/*
 * Runs a prize wheel: Spin_Click requests a reward video, and Spin steps a highlight around the
 * items, slowing before it stops, then grants the item it lands on. That item is greyed out and
 * removed at the start of the next spin, so a later spin can't land on it again. Slot 3 holds
 * either a locked ball or a random song, chosen once in Start; the other slots grant diamond
 * amounts from remote config. isSpining blocks new spins while one runs, and ReceivedItem ends the
 * spinning when one item is left or the remote spin limit is reached.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LuckySpin : PopupUI {
    public List<GameObject> items;
    public GameObject activeBg, activeItem, closeBtn;
    public Text spinText;
    public ParticleSystem effect;
    bool isSpining = false;

    GameObject ball;

    public static LuckySpin instance;
    int spinCount, activedItem = -1, activeBall = -1;
    Item activeSong;

    float scaleMax = 1.1f;

    void Start() {
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.LUCKY_SPIN);
        instance = this;
        activeBg.SetActive(false);
        if (UIController.ui != null) {
            // When the game UI exists, the unlock ball on the game-over panel is hidden while the
            // wheel is open; Close shows it again.
            ball = UIController.ui.gameover.GetComponent<GameCompletedUI>().unlockBall.transform.Find("Container/Ball").gameObject;
            ball.SetActive(false);
        }
        for (int i = 0; i < items.Count; i++) {
            if (i == 3)
                continue;
            items[i].transform.Find("Text").GetComponent<Text>().text = "+" + GetDiamond(i);
        }

        Physics.gravity = new Vector3(0, -9.8f, 0);

        spinText.text = LocalizationManager.instance.GetLocalizedValue("SPIN") + "   ";
        activeBall = GetBallID();
        // A ball is offered on a coin flip, and only when GetBallID found a locked ball; otherwise
        // a random song fills the slot.
        if (Random.Range(0, 2) == 1 && activeBall >= 0) {
            items[3].transform.Find("Ball").gameObject.SetActive(true);
            items[3].transform.Find("Song").gameObject.SetActive(false);
            items[3].transform.Find("Ball").GetComponent<MeshRenderer>().sharedMaterial = Util.GetBallMaterial(activeBall);
        }
        else {
            activeSong = CoreData.instance.GetRandomSong();
            items[3].transform.Find("Ball").gameObject.SetActive(false);
            items[3].transform.Find("Song").gameObject.SetActive(true);
            items[3].transform.Find("Song/Text").GetComponent<Text>().text = activeSong.name;
        }
        AnalyticHelper.Lucky_Spin(spinCount);
    }

    public int GetBallID() {
        List<int> ids = new List<int>();
        // Collects locked balls starting at 1, so ball 0 is never a prize; returns -1 when every
        // ball is open.
        for (int i = 1; i < CoreData.instance.ballGradient.Length; i++) {
            if (!CoreData.IsOpenBall(i))
                ids.Add(i);
        }
        if (ids.Count == 0)
            return -1;
        return ids[Random.Range(0, ids.Count)];
    }

    public void Spin_Click() {
        if (!isSpining) {
            spinCount++;
            AnalyticHelper.Lucky_Spin(spinCount);
            SoundManager.instance.PlayGameButton();
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.LUCKY_SPIN);
        }
    }

    public void Spin() {
        isSpining = true;
        // The item won by the previous spin is greyed out and dropped from items, so later indices
        // shift down by one.
        if (activedItem >= 0) {
            items[activedItem].transform.Find("Deactive").gameObject.SetActive(true);
            if (items[activedItem].transform.Find("Ball") != null) {
                items[activedItem].transform.Find("Ball").gameObject.SetActive(false);
            }
            items[activedItem].GetComponent<Image>().enabled = false;
            if (items[activedItem].transform.Find("Song") != null) {
                items[activedItem].transform.Find("Song/Text").gameObject.SetActive(false);
            }
            items.RemoveAt(activedItem);
        }

        if (items.Count > 1) {
            activedItem = GetRandomResult();
            // Runs seven full laps and stops on the result: with 8 items and a result of 2,
            // destination is 58 and the last step lands on 58 % 8 = 2.
            int destination = items.Count * 7 + activedItem;
            StartCoroutine(Effect(destination));
        }
        else {
            // With one item left there is nothing to spin, so it is granted directly.
            ReceivedItem(0);
        }
    }

    public int GetRandomResult() {
        if (RemoteCfg.GetBool(RemoteCfg.Key.LuckySpin_DecreaseProbability)) {
            List<int> listDegree = new List<int>();
            int total = 0;
            for (int i = 0; i < items.Count; i++) {
                // Each item's name is read as a number n and weighted (5 - n) * 10; for names 0, 1
                // and 4 the running totals are 50, 90 and 100, so a roll of 60 falls below 90 and
                // picks index 1.
                total += (5 - int.Parse(items[i].name)) * 10;
                listDegree.Add(total);
            }

            int value = Random.Range(0, total);
            for (int i = 0; i < items.Count; i ++) {
                if (value < listDegree[i]) {
                    return i;
                }
            }
            // Only reached if no running total exceeds the roll, such as when every weight is zero
            // or less.
            return 0;

        }
        else {
            return Random.Range(0, items.Count);
        }
    }

    public IEnumerator Effect(int destination) {
        float t = 0.2f;
        for (int i = 0; i <= destination; i++) {
            // Each of the last five steps waits 0.1 seconds longer than the one before, so the
            // highlight slows as it nears the stop.
            if (destination - i < 5) {
                t += 0.1f;
            }
            yield return new WaitForSeconds(t);
            SoundManager.instance.PlayGameButton();
            activeBg.SetActive(true);
            int id = i % items.Count;
            if (activeItem != null)
                StartCoroutine(ZoomOutEffect(activeItem));
            activeItem = items[id];
            activeBg.transform.position = items[id].transform.position;
            StartCoroutine(ZoomInEffect(items[id]));
        }
        // Because destination is items.Count * 7 plus the chosen index, this modulo gives back the
        // chosen index.
        ReceivedItem(destination % items.Count);
    }

    public IEnumerator ZoomInEffect(GameObject item) {
        //  zoom in effect
        float t = 0, end = scaleMax - 1;
        item.transform.localScale = Vector3.one;

        // Grows by deltaTime per frame for scaleMax - 1 seconds, then snaps to scaleMax so frame
        // timing can't leave it off target.
        while (t < end) {
            t += Time.deltaTime;
            item.transform.localScale = item.transform.localScale + Vector3.one * Time.deltaTime;
            yield return null;
        }

        item.transform.localScale = Vector3.one * scaleMax;
    }

    public IEnumerator ZoomOutEffect(GameObject item) {
        //  zoom out effect
        float t = 0, end = scaleMax - 1;

        // Only shrinks an item already at full scale; any other scale is left as it is.
        if (Mathf.Approximately(item.transform.localScale.x, scaleMax)) {
            while (t < end) {
                t += Time.deltaTime;
                item.transform.localScale = item.transform.localScale - Vector3.one * Time.deltaTime;
                yield return null;
            }
            item.transform.localScale = Vector3.one;
        }
    }

    void ReceivedItem(int id) {
        SoundManager.instance.PlayCheckPoint();
        if (activeItem != null && activeItem != items[id])
            StartCoroutine(ZoomOutEffect(activeItem));
        activeItem = items[id];
        activeBg.transform.position = items[id].transform.position;
        effect.transform.SetParent(items[id].transform, false);
        effect.Play();

        // The spin button group is hidden and Close is shown once one item remains or the remote
        // spin limit is reached.
        if (items.Count == 1 || spinCount >= RemoteCfg.GetInt(RemoteCfg.Key.LuckySpin_MaxSpin)) {
            spinText.transform.parent.parent.gameObject.SetActive(false);
            closeBtn.SetActive(true);
        }
        else {
            spinText.text = LocalizationManager.instance.GetLocalizedValue("SPIN_AGAIN");
        }

        // Diamond prizes are recognised by a direct Text child, and their amount is parsed back
        // from the +N label; otherwise the slot's active Ball or Song child decides which unlock
        // is saved.
        if (items[id].transform.Find("Text") != null) {
            int diamond = int.Parse(items[id].transform.Find("Text").GetComponent<Text>().text.Replace("+", string.Empty));
            TopBar.instance.UpdateDiamond(diamond, Income_Type.LUCKY_SPIN);
            GameController.controller.diamond += diamond;
        }
        else if (items[id].transform.Find("Ball").gameObject.activeSelf) {
            CoreData.SetOpenBall(activeBall, -1);
        }
        else {
            items[id].transform.Find("Song/Text").gameObject.SetActive(true);
            CoreData.instance.SetOpenSong(activeSong.path, -1);
        }

        isSpining = false;
    }


    public void BallSong_Click() {
        if (activeItem != null) {
            // A won ball reapplies the selected ball's material through Ball.b, closes the wheel
            // and replays; a won song starts gameplay with it.
            if (activeItem.transform.Find("Ball") != null && activeItem.transform.Find("Ball").gameObject.activeSelf && activeBall >= 0) {
                SoundManager.instance.PlayGameButton();
                Ball.b.mr.sharedMaterial = Util.GetBallMaterial(CoreData.GetSelectedBall());
                Close();
                UIController.ui.gameover.GetComponent<GameCompletedUI>().Replay();
            }
            else if (activeItem.transform.Find("Song") != null && activeItem.transform.Find("Song").gameObject.activeSelf && activeSong != null) {
                SoundManager.instance.PlayGameButton();
                Util.GoToGamePlay(activeSong.path);
            }
        }
    }

    public new void Close() {
        if (ball != null) {
            StartCoroutine(ShowBall());
        }
        base.Close();
    }

    IEnumerator ShowBall() {
        // The ball reappears just before the close animation's time runs out.
        yield return new WaitForSeconds(animateTime - 0.1f);
        ball.SetActive(true);
    }

    int GetDiamond(int id) {
        // Builds the config key from the slot number, so slot 0 reads LuckySpin_Item1.
        RemoteCfg.Key key = (RemoteCfg.Key)System.Enum.Parse(typeof(RemoteCfg.Key), "LuckySpin_Item" + (id + 1));
        return RemoteCfg.GetInt(key);
    }
}
