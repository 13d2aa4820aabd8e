/*
 * Static helpers shared across scenes: scene changes through SceneFader, popups spawned from
 * Resources prefabs under the first UI parent found, and store and rating links. It also covers
 * string and path conversions between song files, boards and titles, texture and vector
 * adjustments, and the choice between a video-reward popup and the shop when diamonds fall short.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Facebook.Unity;

public class Util: MonoBehaviour
{
	public static void GoToGamePlay(string songID = null)
	{
		if(string.IsNullOrEmpty(songID))
			songID = CoreData.instance.GetCurrentSong().path;

		// Scene names are "Theme" plus the song's selected theme; a scene that cannot be loaded
		// falls back to "Theme0".
		var scenename =  "Theme" + CoreData.GetSelectedTheme(songID);

		if(!Application.CanStreamedLevelBeLoaded(scenename))
			scenename = "Theme" + 0;

		SceneFader.instance.FadeTo(scenename, songID); //sceneloader
	}

	public static void GoToHome()
	{
		// The remote Enable_NoelEvent flag switches the home scene to "Home2".
		if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NoelEvent))
		{
			SceneFader.instance.FadeTo("Home2");
		}
		else
		{
			SceneFader.instance.FadeTo("Home");
		}
	}

	public static void ShowMessage(string msg, int setFunc = (int)FUNC_MESSAGE.NONE)
	{
		var go = ShowPopUp("MessagePopup");
		if (go != null)
		{
			go.GetComponent<MessagePopup>().Set(msg, setFunc);
		}
	}

	public static GameObject GetContinueUI()
	{
		int remoteValue = RemoteCfg.GetInt(RemoteCfg.Key.Reborn_UIStyle);
		// The remote Reborn_UIStyle number selects the prefab; for example, 2 loads
		// "ContinueUI/ContinueUI2".
		string path = "ContinueUI/ContinueUI" + remoteValue;
		return Resources.Load<GameObject>(path);
	}

	public static Material GetBallMaterial(int id)
	{
		// Material files are numbered from 1, so id 0 loads "BallMaterials/1".
		return Resources.Load<Material>("BallMaterials/" + (id + 1));
	}

	public static int RandomExclude(int start, int end, int exclude)
	{
		// The array has one slot fewer than the range, so exclude must lie in [start, end). For
		// example, start 0, end 5 and exclude 2 fill [0, 1, 3, 4] and pick one at random.
		int[] range = new int[end - start - 1];
		int pos = 0;
		for(int i = start; i < end; i++)
		{
			if(i == exclude)
				continue;
			range[pos] = i;
			pos += 1;
		}
		
		int r = UnityEngine.Random.Range(0, range.Length);
		return range[r];
	}
		
	public static string SongToMidi(string path)
	{
		return path.Replace(".mp3", ".bin");
	}

	public static string SongToBoardId(string songId)
	{
		return songId.Replace(".mp3", string.Empty);
	}

	public static string BoardToSongId(string boardId)
	{
		// "Total" is the one board id that maps to itself without a file extension.
		return boardId == "Total" ? boardId : boardId + ".mp3";
	}

	public static string GetAppUrl()
	{
		// Builds the store page link from the application identifier.
		return "http://play.google.com/store/apps/details?id={0}".Replace("{0}", Application.identifier);
	}
		
	public static Texture2D RoundTexture(Texture2D sourceTex) 
	 {
		int h = sourceTex.height;
		int w = sourceTex.width;
		// The radius and centre come from integer halves minus 1. For a 64×64 texture, r and the
		// centre are both 31, so the corner pixel (0,0) falls outside the circle and becomes
		// clear.
		float r = -1 + sourceTex.height / 2;
		float h2 = -1 + sourceTex.height / 2;
		float w2 = -1 + sourceTex.width / 2;
		Color[] pix = sourceTex.GetPixels(0, 0, sourceTex.width, sourceTex.height);
		 Texture2D dummyTex = new Texture2D(w, h);

		for(int i = 0; i < h * w; i++) {
			// Pixels are laid out row by row: x is the row and y the column within it.
			int x = Mathf.FloorToInt((float)i / w);
			int y = Mathf.FloorToInt(i - x * w);
			float dist = Mathf.Pow(r, 2) - (Mathf.Pow((y - w2), 2) + Mathf.Pow((x - h2), 2));
			if(dist >= 0)
				dummyTex.SetPixel(y, x, pix[i]);
			else
				dummyTex.SetPixel(y, x, Color.clear);
		}

		dummyTex.Apply();
		return dummyTex;
	 }

	public static GameObject ShowPopUp(string name)
	{
		Transform parent = null;
		if (HomeManager.instance != null)
		{
			parent = HomeManager.instance.transform;
		}
		else if (UIController.ui != null)
		{
			parent = UIController.ui.transform;
		}
		else if (GameObject.Find("UICanvas") != null)
		{
			parent = GameObject.Find("UICanvas").transform;
		}
		if (parent != null)
		{
			// Parent priority is the HomeManager, then UIController.ui, then an object named
			// "UICanvas". When none exists, no popup is created and the method returns null.
			return Instantiate(Resources.Load<GameObject>("Prefabs/" + name), parent);
		}
		return null;
	}

	public static void RateUs()
	{
		SoundManager.instance.PlayGameButton();
		string url = GetAppUrl();
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
		// Stores 99 under "RateLater" whenever rating is chosen.
		PlayerPrefs.SetInt("RateLater", 99);
		AnalyticHelper.ButtonClick(FIRE_EVENT.Button_Rate_Us);
	}

	public static string GetAndroidExternalStoragePath() 
	{
		return SuperpoweredSDK.instance.AndroidSdCardPath();
	}

	public static string Base64Encode(string plainText) 
	{
		// Encodes and decodes through UTF-8 bytes.
		var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
		return System.Convert.ToBase64String(plainTextBytes);
	}

	public static string Base64Decode(string base64EncodedData) 
	{
		var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
		return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
	}

	public static string FileNameToTitle(string name)
	{
		string r = name.Replace(".mp3", string.Empty).Replace(".MP3", string.Empty).Replace("-", " ").Replace("_", " ").Replace(",", " ");

		// Titles longer than 22 characters are cut to 22 and get "..." appended, giving 25
		// characters.
		if(r.Length > 22)
			r = r.Remove(22) + "...";
		return r;
	}

	public static string GetParentFolder(string folder)
	{
		DirectoryInfo parent = new DirectoryInfo(folder);
			// Returns null for a root folder, which has no parent.
			if(parent != null && parent.Parent != null)
			{
			return parent.Parent.FullName;
			}
		return null;
	}

	public static bool CanReadDirectory(string path)
	{
		bool canRead;
		if (Directory.Exists(path))
		{
			try
			{
				// Listing subdirectories is the readability test, and any exception counts as
				// unreadable.
				new DirectoryInfo(path).GetDirectories();
				canRead = true;
			}
			catch
			{
				canRead = false;
			}
		}
		else
		{
			return false;
		}

		return canRead;
	}

	/// <summary>
	/// Vector3 is a struct, so these helpers change a copy; the caller must assign the returned
	/// value back.
	/// </summary>
	public static Vector3 SetPositionY(Vector3 position, float y)
	{
		position.y = y;
		return position;
	}
	public static Vector3 SetPositionX(Vector3 position, float x)
	{
		position.x = x;
		return position;
	}

	public static Vector3 SetPositionZ(Vector3 position, float z)
	{
		position.z = z;
		return position;
	}

	public static Vector3 SetPositionXY(Vector3 position, float x, float y)
	{
		position.x = x;
		position.y = y;
		return position;
	}

	public static Vector3 SetPositionYZ(Vector3 position, float y, float z)
	{
		position.z = z;
		position.y = y;
		return position;
	}

	public static Vector3 SetPositionXZ(Vector3 position, float x, float z)
	{
		position.z = z;
		position.x = x;
		return position;
	}

	public static void UpdateBannerContent(Transform transform)
	{
		var scrollViewRectTransform = transform.Find("ScrollView").GetComponent<RectTransform>();

		if (AdsManager.instance.IsBannerAvaliable())
		{
			// While a banner is available, the ScrollView's bottom edge is raised by 80 units.
			scrollViewRectTransform.offsetMin = new Vector2(scrollViewRectTransform.offsetMin.x, 80f);
		}
		else
		{
			scrollViewRectTransform.offsetMin = new Vector2(scrollViewRectTransform.offsetMin.x, 0f);
		}
	}

	public static void ShowNeedMore(int price, VIDEOREWARD rewardType, Transform extra = null)
	{
		var	needMore = price - CoreData.instance.GetDiamonds();
		// Example: price 300 and 150 diamonds give needMore 150, which is within 200 (two thirds),
		// so the video popup opens when ads are allowed. With 50 diamonds, needMore 250 opens the
		// shop instead.
		if (needMore <= (price * 2 / 3) && Configuration.instance.isNoAds == false)
		{
			Util.ShowPopUp("NeedDiamonds").GetComponent<NeedDiamonds>().SetNeedMore(needMore, rewardType, extra);
			AnalyticHelper.NeedMore("popup_video");
		}
		else
		{
			Util.ShowPopUp("Shop").GetComponent<Shop>().SetNeedMore(needMore);
			AnalyticHelper.NeedMore("popup_shop");
		}
	}

	public static string FirstCharToUpper(string input)
	{
		// Lowercases the whole string and capitalises every word, not only the first, so "HELLO
		// world" becomes "Hello World".
		return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(input.ToLower());
	}

    public void ShowSongDetails()
    {
        SoundManager.instance.PlayGameButton();
        // An instance method that opens details for Spawner.s.song.
        ShowPopUp("SongDetails").GetComponent<SongDetails>().SetSong(Spawner.s.song);
    }
}
