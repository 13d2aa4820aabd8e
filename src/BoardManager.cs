/*
 * Leaderboard popup for one board ID, either a song or "Total", with a friends tab and a global
 * tab. SetupBoard picks the board and the player's score and clears the cached lists when the
 * board changes. Start then opens the friends tab for a signed-in user and the global tab for a
 * guest. The friends tab asks CoreUser to reload friends and draws when the FriendLoaded event
 * fires. The global tab queries the Firebase "LeaderBoards/<id>" node ordered by score, fetches
 * each user's profile in UpdateEntries, and then lays out the rows with InsertEntries;
 * activedGlobal lets a late result for the tab no longer shown be dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Database;
using Firebase.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class BoardManager : PopupUI {
	public Sprite bgMe;

	public Sprite bgDefault;

	public Sprite avatarDefault;

	public Sprite rankBgDefault;

	public Sprite total_rank1;

	public Sprite total_rank2;

	public Sprite total_rank3;

	public Sprite song_rank1;

	public Sprite song_rank2;

	public Sprite song_rank3;

	public Text titleText;

	public Text tab1Text;

	public Text tab2Text;

	public RectTransform container;

	public GameObject activeTab;

	public BoardItem boardItem;

	public BoardItem boardItemMe;

	public GameObject friendButton;

	public GameObject globalButton;

	private string boardID;

	private int myScore;

	private long myRank;

	private List<BoardItem> boardItems = new List<BoardItem>();

	private float positionY;

	/// <summary>
	/// The global tab keeps limit * 2, which is 20 entries.
	/// </summary>
	private int limit = 10;

	/// <summary>
	/// Index of the next row InsertEntry fills during one redraw.
	/// </summary>
	private int currentEntry;

	private List<UserEntry> globalList;

	private List<UserEntry> friendList;

	public static BoardManager instance;

	public GameObject loading;

	public GameObject facebookLogin;

	/// <summary>
	/// Static cap on loaded ranks: ShowLeaderBoard sets 999 for a signed-in user and 20 for a
	/// guest, and BoardItem.SetupMe reads it too.
	/// </summary>
	public static int maximumRankLoaded = 999;

	private bool activedGlobal;

	private bool isLoadingFriend;

	private bool isLoadingGlobal;

	private CoreUser.FriendLoadedHandler friendloadedHandler;

	private CoreUser.LoggedHandler loggedHandler;

	private void Awake() {
		BoardManager.instance = this;
		this.SubscribeHandlers();
		AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.LEADERBOARD, true);
		Util.UpdateBannerContent(base.transform);
	}

	/// <summary>
	/// boardID must already be set by SetupBoard; any ID other than Total is mapped to a song whose
	/// name becomes the title.
	/// </summary>
	private void Start() {
		if (this.boardID == "Total") {
			this.titleText.text = LocalizationManager.instance.GetLocalizedValue("LEADERBOARD");
		} else {
			this.titleText.text = RemoteFilesData.instance.songList[Util.BoardToSongId(this.boardID)].name;
		}
		if (CoreUser.instance.user != null) {
			this.ShowFriendsBoard();
		} else {
			this.ShowGlobalBoard();
		}
	}

	private void SubscribeHandlers() {
		this.friendloadedHandler = new CoreUser.FriendLoadedHandler(this.FriendLoaded);
		this.loggedHandler = new CoreUser.LoggedHandler(this.UserLogged);
		CoreUser.instance.onFriendLoaded += this.friendloadedHandler;
		CoreUser.instance.onLogged += this.loggedHandler;
	}

	/// <summary>
	/// Results whose kind no longer matches the chosen tab are ignored, so a friend reload arriving
	/// while the global tab is open draws nothing.
	/// </summary>
	private void InsertEntries(List<UserEntry> entries, bool isGlobal = false) {
		this.container.anchoredPosition = Vector2.zero;
		if (isGlobal) {
			if (!this.activedGlobal) {
				return;
			}
			// Global rows are ordered by ascending rank, which puts rank 1 first.
			entries.Sort((UserEntry x, UserEntry y) => x.ranks[this.boardID].CompareTo(y.ranks[this.boardID]));
		} else if (this.activedGlobal) {
			return;
		}
		for (int i = 0; i < this.boardItems.Count; i++) {
			UnityEngine.Object.Destroy(this.boardItems[i].gameObject);
		}
		this.boardItems.Clear();
		this.loading.SetActive(false);
		this.currentEntry = 0;
		this.positionY = 0f;
		if (base.gameObject.activeSelf) {
			bool showMe = true;
			long rank = this.myRank;
			if (CoreUser.instance.user != null) {
				// If the player appears in the list, that row's rank is used and no pinned row is
				// added; a guest gets a 180-unit gap at the top and no pinned row.
				for (int i = 0; i < entries.Count; i++) {
					if (entries[i].auId == CoreUser.instance.user.auId) {
						rank = entries[i].ranks[this.boardID];
						showMe = false;
					}
				}
			} else {
				this.positionY += 180f;
				showMe = false;
			}
			if (showMe) {
				this.positionY += 50f;
			}
			for (int j = 0; j < entries.Count; j++) {
				// Friend rows always get medals; global rows get them only while the player's rank
				// is below the cap, so a rank of 999 under a 999 cap shows plain numbers.
				this.InsertEntry(entries[j], rank < BoardManager.maximumRankLoaded || !isGlobal);
			}
			// The container is sized before the pinned row's 150 units are added, so that row is
			// not counted in the height.
			this.container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.positionY + 150f);
			if (showMe) {
				this.boardItemMe.gameObject.SetActive(true);
				this.boardItemMe.SetupMe(rank, this.myScore, CoreUser.instance.user.photoUrl);
				this.positionY += 150f;
			} else {
				this.boardItemMe.gameObject.SetActive(false);
			}
			if (CoreUser.instance.user != null) {
				// Reaching global rank 1 stores "istop1" and triggers the HIGHEST_SCORE
				// achievement check.
				if (isGlobal && this.myRank == 1L) {
					PlayerPrefs.SetInt("istop1", 1);
					AchievementObj.CheckTypes(new AchievementType[]{
						AchievementType.HIGHEST_SCORE
					});
				}
			}
		}
	}

	private void InsertEntry(UserEntry entry, bool isMax) {
		// InsertEntries destroys every row and clears the list before it inserts, so each redraw
		// instantiates fresh rows from the template.
		if (this.currentEntry >= this.boardItems.Count) {
			GameObject row = UnityEngine.Object.Instantiate<GameObject>(this.boardItem.gameObject);
			this.boardItems.Add(row.GetComponent<BoardItem>());
			row.transform.SetParent(this.boardItem.transform.parent, false);
		}
		this.boardItems[this.currentEntry].gameObject.SetActive(true);
		this.boardItems[this.currentEntry].Setup(entry, this.boardID, isMax);
		// The offset is added to the template's anchored position copied at instantiation, so each
		// row ends up that many units below the template, with rows 105 units apart.
		this.boardItems[this.currentEntry].GetComponent<RectTransform>().anchoredPosition += Vector2.down * this.positionY;
		this.positionY += 105f;
		this.currentEntry++;
	}

	public void ShowFriendsBoard() {
		this.friendButton.SetActive(true);
		this.globalButton.SetActive(false);
		this.ShowLeaderBoard(false);
	}

	public void ShowGlobalBoard() {
		this.friendButton.SetActive(false);
		this.globalButton.SetActive(true);
		this.ShowLeaderBoard(true);
	}

	public void FacebookLogin_Click() {
		SoundManager.instance.PlayGameButton();
		CoreUser.instance.FacebookLogin();
	}

	public void SetupBoard(string boardID, int myScore) {
		this.container.anchoredPosition = Vector2.zero;
		base.gameObject.SetActive(true);
		// The cached lists survive only when the same board is reopened and a global list exists;
		// myScore is updated only on a reset.
		if (this.boardID != boardID || this.globalList == null) {
			this.boardID = boardID;
			this.myScore = myScore;
			this.globalList = null;
			this.friendList = null;
			this.isLoadingFriend = false;
			this.isLoadingGlobal = false;
		}
	}

	private void ShowLeaderBoard(bool isGlobal = false) {
		this.activedGlobal = isGlobal;
		this.boardItemMe.gameObject.SetActive(false);
		if (CoreUser.instance.user != null) {
			this.facebookLogin.SetActive(false);
			BoardManager.maximumRankLoaded = 999;
			this.friendButton.transform.parent.gameObject.SetActive(true);
			this.globalButton.transform.parent.gameObject.SetActive(true);
		} else {
			// A guest never runs the StartAt query, and it is FriendLoaded that later replaces
			// this placeholder score.
			this.myScore = int.MaxValue;
			BoardManager.maximumRankLoaded = 20;
			this.facebookLogin.SetActive(true);
			this.friendButton.transform.parent.gameObject.SetActive(false);
			this.globalButton.transform.parent.gameObject.SetActive(false);
		}
		for (int i = 0; i < this.boardItems.Count; i++) {
			this.boardItems[i].gameObject.SetActive(false);
		}
		if (isGlobal) {
			// While a global query is in flight or the database is not ready, only the spinner is
			// shown and no new request starts.
			if (this.isLoadingGlobal || FirebaseSDK.instance.db == null) {
				this.loading.SetActive(true);
			} else if (this.globalList == null || this.globalList.Count == 0) {
				// An empty list is what a failed query or an empty board left: it is asked again.
				AnalyticHelper.Rank_View(FIRE_EVENT.Global_Rank_View, this.boardID);
				this.globalList = new List<UserEntry>();
				this.loading.SetActive(true);
				this.isLoadingGlobal = true;
				if (CoreUser.instance.user != null) {
					// Signed-in query: scores of at least myScore, in ascending order and capped
					// at the rank limit. The child count therefore becomes myRank. Only the last
					// 20 children, which hold the highest scores, are kept, with rank = count + 1
					// - position. For example, with 50 children, positions 31 to 50 are kept as
					// ranks 20 down to 1.
					FirebaseSDK.instance.db.Child("LeaderBoards").Child(this.boardID).OrderByValue().StartAt(this.myScore).LimitToFirst(BoardManager.maximumRankLoaded).GetValueAsync().ContinueWithOnMainThread(delegate(Task<DataSnapshot> task) {
						if (task == null || task.IsFaulted || task.IsCanceled) {
							this.HandleError((task != null) ? task.Exception?.ToString() : "Task is null");
						} else if (task.IsCompleted && task.Result != null && task.Result.ChildrenCount > 0L) {
							this.myRank = task.Result.ChildrenCount;
							long position = 0L;
							long firstKept = task.Result.ChildrenCount - this.limit * 2;
							foreach (DataSnapshot dataSnapshot in task.Result.Children) {
								position += 1L;
								if (position > firstKept) {
									this.globalList.Add(new UserEntry(dataSnapshot, this.boardID, task.Result.ChildrenCount + 1L - position));
								}
							}
							// If fewer than 20 were kept, the list is topped up from scores below
							// myScore. The ranks continue on from there: with 5 kept, 15 more
							// arrive, and rank starts at 20 and counts down to 6.
							if (this.globalList.Count < this.limit * 2) {
								long rank = this.globalList.Count;
								FirebaseSDK.instance.db.Child("LeaderBoards").Child(this.boardID).OrderByValue().EndAt(this.myScore - 1).LimitToLast(this.limit * 2 - this.globalList.Count).GetValueAsync().ContinueWithOnMainThread(delegate(Task<DataSnapshot> task2) {
									if (task2 == null || task2.IsFaulted || task2.IsCanceled) {
										this.HandleError((task2 != null) ? task2.Exception?.ToString() : "Task is null");
									} else if (task2.IsCompleted && task2.Result != null && task2.Result.ChildrenCount > 0L) {
										rank += task2.Result.ChildrenCount;
										foreach (DataSnapshot dataSnapshot2 in task2.Result.Children) {
											this.globalList.Add(new UserEntry(dataSnapshot2, this.boardID, rank));
											rank -= 1L;
										}
									} else {
										this.HandleError("No result");
									}
									// Profiles are fetched even after a failed top-up, so whatever
									// was already kept is still drawn.
									this.UpdateEntries();
								});
							} else {
								this.UpdateEntries();
							}
						} else {
							this.HandleError("No result");
						}
					});
				} else {
					Debug.Log("Load public leaderboard");
					// Guest query: the top 20 scores; children arrive in ascending order, so ranks
					// count down from the child count to 1.
					FirebaseSDK.instance.db.Child("LeaderBoards").Child(this.boardID).OrderByValue().LimitToLast(BoardManager.maximumRankLoaded).GetValueAsync().ContinueWithOnMainThread(delegate(Task<DataSnapshot> task) {
						if (task == null || task.IsFaulted || task.IsCanceled) {
							this.HandleError((task != null) ? task.Exception?.ToString() : "Task is null");
						} else if (task.IsCompleted && task.Result != null && task.Result.ChildrenCount > 0L) {
							long rank = task.Result.ChildrenCount;
							foreach (DataSnapshot dataSnapshot in task.Result.Children) {
								this.globalList.Add(new UserEntry(dataSnapshot, this.boardID, rank));
								rank -= 1L;
							}
						} else {
							this.HandleError("No result");
						}
						// On a failed or empty query globalList stays empty, UpdateEntries starts
						// no requests, and nothing is redrawn.
						this.UpdateEntries();
					});
				}
			} else {
				this.InsertEntries(this.globalList, true);
			}
		} else if (this.isLoadingFriend) {
			this.loading.SetActive(true);
		} else if (this.friendList == null) {
			this.loading.SetActive(true);
			this.isLoadingFriend = true;
			AnalyticHelper.Rank_View(FIRE_EVENT.Friend_Rank_View, this.boardID);
			CoreUser.instance.ReloadFriends(false);
		} else {
			this.InsertEntries(this.friendList, false);
		}
	}

	/// <summary>
	/// Clears both loading flags, so the next ShowLeaderBoard call can query again.
	/// </summary>
	private void HandleError(string error = null) {
		this.isLoadingGlobal = false;
		this.isLoadingFriend = false;
		this.loading.SetActive(false);
		Debug.Log(error);
	}

	private void UpdateEntries() {
		int itemDone = 0;
		// One "Users/<auId>" request is sent per entry, and a shared counter fires InsertEntries
		// once every callback has returned, failures included. The callbacks run on the main
		// thread, so the counter is not raced.
		foreach (UserEntry entry in this.globalList) {
			FirebaseSDK.instance.db.Child("Users").Child(entry.auId).GetValueAsync().ContinueWithOnMainThread(delegate(Task<DataSnapshot> task) {
				if (task == null || task.IsFaulted || task.IsCanceled) {
					this.HandleError((task != null) ? task.Exception?.ToString() : "Task is null");
				} else if (task.IsCompleted && task.Result != null) {
					// Bind replaces the entry's data with the profile, so the leaderboard score is
					// saved first and restored afterward.
					int score = entry.scores[this.boardID];
					entry.Bind(task.Result);
					entry.scores[this.boardID] = score;
				}
				itemDone++;
				if (itemDone == this.globalList.Count) {
					this.isLoadingGlobal = false;
					this.InsertEntries(this.globalList, true);
				}
			});
		}
	}

	/// <summary>
	/// Once login completes, the login prompt is swapped for the spinner.
	/// </summary>
	private void UserLogged() {
		if (base.gameObject.activeSelf) {
			this.loading.SetActive(true);
			this.facebookLogin.SetActive(false);
		}
	}

	/// <summary>
	/// A friend reload also drops the global cache, unless a global query is still filling it, and
	/// refreshes myScore, so the global query runs again using the new best score.
	/// </summary>
	private void FriendLoaded() {
		this.isLoadingFriend = false;
		this.friendList = CoreUser.instance.GetFriendList(this.boardID);
		if (!this.isLoadingGlobal) {
			this.globalList = null;
		}
		this.myScore = CoreData.GetBestScore(Util.BoardToSongId(this.boardID));
		if (base.gameObject != null && base.gameObject.activeSelf) {
			this.ShowFriendsBoard();
		}
	}

	/// <summary>
	/// Unsubscribing stops CoreUser from calling into a destroyed board.
	/// </summary>
	private void OnDestroy() {
		CoreUser.instance.onFriendLoaded -= this.friendloadedHandler;
		CoreUser.instance.onLogged -= this.loggedHandler;
	}
}
