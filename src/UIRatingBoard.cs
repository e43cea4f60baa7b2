/*
 * Shows one character's average rating and a paged list of text postings fetched from a character
 * board service. It runs as a state machine. OnEnable picks the root character from whichever of
 * two windows is open, decides whether the user may rate, and starts the machine. FirstTime either
 * clears the cache and goes through Request, the board callback and Receive, or redraws cached
 * postings; More works out the next server page and loops through Request. Posting, delete and
 * like callbacks edit the shared postings dictionary and redraw it through RefreshPosting, while
 * ratings are cached per root ID and drawn by RefreshRating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIRatingBoard : FSM<UIRatingBoard.State>
{
    /// <summary>
    /// Static, so it outlives the window; set on each board response, and FirstTime refetches only
    /// when the difference computed from it exceeds one second or forceRequest is set.
    /// </summary>
    public static DateTime ReceiveTime;

    public UITable table;
    public UIDraggablePanel draggablePanel;
    public UILabel labelPostingText;
    public GameObject goRatingStar;

    /// <summary>
    /// Postings keyed by characterBoardKey, merged across every server page fetched; cleared only
    /// on FirstTime's refetch path.
    /// </summary>
    readonly Dictionary<uint, RatingBoard.Posting> postings = new Dictionary<uint, RatingBoard.Posting>();
    /// <summary>
    /// Average score per root character ID, kept across character switches.
    /// </summary>
    readonly Dictionary<uint, float> ratings = new Dictionary<uint, float>();
    RatingBoard.Order order = RatingBoard.Order.Recent;
    /// <summary>
    /// Sorted snapshot of postings, rebuilt only when RefreshPosting gets sort true; page turns and
    /// like updates reuse it so rows keep their places.
    /// </summary>
    List<KeyValuePair<uint, RatingBoard.Posting>> sortedList = null;
    DataActor root = null;
    /// <summary>
    /// Number of row objects under the table, read once in Awake; each page shows exactly this many
    /// slots.
    /// </summary>
    int postingCountPerPage = 0;
    int currentPageIndex = 0;
    int totlaPageCount = 0;
    /// <summary>
    /// Server page index sent with the request and stamped on postings first seen in its response,
    /// so the sort can keep earlier pages ahead of later ones.
    /// </summary>
    int requestPage = 0;
    bool forceRequest = false;
    /// <summary>
    /// True when the last response held fewer boards than the configured page size, which hides the
    /// More button.
    /// </summary>
    bool isLastPosting = false;
    /// <summary>
    /// Zero-based star choice; the server receives it plus one.
    /// </summary>
    int ratingStarIndex = 0;
    /// <summary>
    /// Gates rating and toggles the "Impossible" overlay.
    /// </summary>
    bool isPossiblePosting = false;
    /// <summary>
    /// Makes the next RefreshPosting reset the scroll position even when the page index does not
    /// change.
    /// </summary>
    bool isForceRespositionPosting = false;
    /// <summary>
    /// Filtered text of the pending post, kept so the posting callback can build the local entry
    /// from it.
    /// </summary>
    string postingText = string.Empty;

    public enum State
    {
        FirstTime,
        More,
        Request,
        Receive,
        Idle,
    }

#region MONOBEHAVIOR
    void Awake()
    {
        base.Awake();

        if (table != null)
        {
            // Without a table this stays 0, and RefreshPosting then computes a page count of 0
            // that its clamp lifts to 1.
            postingCountPerPage = table.transform.childCount;
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void OnEnable()
    {
        // The previous root is compared below, so reopening for the same character reuses the
        // cached postings unless they are stale.
        var preRoot = root;
        isPossiblePosting = false;

        // The collection book window wins when active; otherwise the detail info window is tried,
        // and if neither is active root and forceRequest keep their old values.
        var characterBook = UIWindowManager.Instance.GetUIWindowComponent<UICharacterBook>("CollectionBook");
        if (characterBook != null && characterBook.gameObject.activeSelf)
        {
            var characters = characterBook.uiCharacter.targets;
            if (characters != null && 0 < characters.Count)
            {
                // Only the first target supplies the root and the header, but any target found in
                // the book allows posting.
                root = characters[0].GetROOT_CHARACTER();

                RefreshCharacter(characters[0]);

                // True on first use or when the root ID changed; false when root is null here.
                forceRequest = preRoot == null || (root != null && root.GetID() != preRoot.GetID());

                var goPosting = GetControlGameObject("Posting", gameObject);
                if (goPosting != null)
                {
                    var goImpossible = GetControlGameObject("Impossible", goPosting);
                    if (goImpossible != null)
                    {
                        for (int i = 0, max = characters.Count; i < max; ++i)
                        {
                            // The assignment inside the condition leaves isPossiblePosting true at
                            // the first target in the book, or false if none is.
                            if ((isPossiblePosting = Root.Instance.UserInfo.isInBook(characters[i].GetID())))
                            {
                                break;
                            }
                        }
                        goImpossible.SetActive(!isPossiblePosting);
                    }
                }
            }
        }
        else
        {
            var characterDetailInfo = UIWindowManager.Instance.GetUIWindowComponent<UICharacterDetailInfo>("CharacterDetailInfo");
            if (characterDetailInfo != null && characterDetailInfo.gameObject.activeSelf)
            {
                var charInfo = characterDetailInfo.GetCharInfo();
                if (charInfo != null)
                {
                    var character = charInfo.CharacterData;
                    if (character != null)
                    {
                        root = character.GetROOT_CHARACTER();

                        RefreshCharacter(character);

                        forceRequest = preRoot == null || (root != null && root.GetID() != preRoot.GetID());

                        var goPosting = GetControlGameObject("Posting", gameObject);
                        if (goPosting != null)
                        {
                            var goImpossible = GetControlGameObject("Impossible", goPosting);
                            if (goImpossible != null)
                            {
                                // Visiting users are checked along the upgrade chain from the
                                // root; the counter check stops the walk after at most 11
                                // characters, e.g. checkCount 10 breaks right after the eleventh
                                // lookup. Other users may always post.
                                if (Root.IsVisitUser)
                                {
                                    var checkCount = 0;
                                    character = root;

                                    while (character != null)
                                    {
                                        if ((isPossiblePosting = Root.Instance.UserInfo.isInBook(character.GetID()))){break;}
                                        character = character.GetUPGRADE_CHAR_ID();
                                        if (checkCount++ > 9) { break; }
                                    }
                                }
                                else
                                {
                                    isPossiblePosting = true;
                                }
                                goImpossible.SetActive(!isPossiblePosting);
                            }
                        }
                    }
                }
            }
        }

        // Resets the input to the placeholder text, which OnClickPosting treats as empty input.
        labelPostingText.text = Localization.instance.Get("UI_LABEL_GUILD_MAIN_BOARD_DESC");

        StartFSM();
    }

    void OnDisable()
    {
        // Saves game data, which includes the rating times set by the rating callback.
        if (GameDataManager.Instance != null)
        {
            GameDataManager.Instance.Save();
        }
        EndFSM();
    }
#endregion

#region STATE
    IEnumerator OnState_FirstTime()
    {
        // Each entry to FirstTime, including an order change, scrolls the list back to the top.
        isForceRespositionPosting = true;

        var diff = TimeHelper.GetDiffTimeFromCurrentTime(ReceiveTime);

        // Refetches from page 0 only with a known root and stale or forced data; otherwise it
        // re-sorts the cache and shows page 0 without a network call.
        if (root != null && ((1 < diff.TotalSeconds) || forceRequest))
        {
            postings.Clear();
            requestPage = 0;
            currentPageIndex = 0;

            ChangeState(State.Request);
        }
        else
        {
            RefreshPosting(0, true);
            ChangeState(State.Idle);
        }

        // Each state coroutine yields every frame while IsNotChangedState holds.
        while (IsNotChangedState) { yield return null; }
    }

    IEnumerator OnState_More()
    {
        var postingCountPerRequest = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "characterBoardPageCount");
        // The next page is cached postings divided by page size, e.g. 20 cached with 10 per page
        // requests page 2; a config of zero or less gives page 0.
        requestPage = (postingCountPerRequest <= 0) ? 0 : postings.Count / postingCountPerRequest;

        ChangeState(State.Request);

        while (IsNotChangedState) { yield return null; }
    }

    IEnumerator OnState_Request()
    {
        // The table stays hidden until Receive turns it back on.
        table.gameObject.SetActive(false);

        // Sends the root ID, language name, order as int and page, and relies on root being set;
        // the reply arrives in OnNetworkCallback_GetCharacterBoards.
        NetworkManager.Instance.Call(OnNetworkCallback_GetCharacterBoards, "CharacterBoardService.getCharacterBoards", root.GetID(), Root.Instance.buildSettings.languageType.ToString(), (int)order, requestPage);

        while (IsNotChangedState) { yield return null; }
    }

    IEnumerator OnState_Receive()
    {
        table.gameObject.SetActive(true);

        // Re-sorts the merged postings and redraws the current page, which RefreshPosting clamps
        // into range.
        RefreshPosting(currentPageIndex, true);
        RefreshRating();

        ChangeState(State.Idle);

        while (IsNotChangedState) { yield return null; }
    }

    IEnumerator OnState_Idle()
    {
        while (IsNotChangedState) { yield return null; }
    }
#endregion

#region NETWORK
    void OnNetworkCallback_GetCharacterBoards(Hashtable result)
    {
        // The average is score divided by userCount after the long-to-int casts, e.g. 42 over 10
        // users gives 4.2; it is skipped when userCount is zero.
        if (result.ContainsKey("userCount") && result.ContainsKey("score"))
        {
            var userCount = (int)(long)result["userCount"];
            if (0 < userCount)
            {
                var rating = (float)(int)(long)result["score"] / (float)userCount;
                if (root != null)
                {
                    ratings[root.GetID()] = rating;
                }
            }
        }

        var language = Root.Instance.buildSettings.languageType.ToString();

        // A missing list is treated as empty, which also marks this as the last page below.
        var characterBoards = (result["characterBoards"] == null) ? new ArrayList() : (ArrayList)result["characterBoards"];
        for (int i = 0, max = characterBoards.Count; i < max; ++i)
        {
            var characterBoard = (Hashtable)characterBoards[i];
            // Entries in another language are skipped and never enter postings.
            if (language != characterBoard["language"].ToString())
            {
                continue;
            }

            uint characterBoardKey = 0u;
            if (uint.TryParse(characterBoard["characterBoardKey"].ToString(), out characterBoardKey))
            {
                // New keys take the current requestPage; a key seen again keeps its first page but
                // has its fields overwritten.
                if (!postings.ContainsKey(characterBoardKey))
                {
                    postings[characterBoardKey] = new RatingBoard.Posting();
                    postings[characterBoardKey].requestPage = requestPage;
                }

                var posting = postings[characterBoardKey];

                // A failed TryParse leaves the out field at its default, 0 or DateTime.MinValue.
                uint.TryParse(characterBoard["userKey"].ToString(), out posting.userKey);
                int.TryParse(characterBoard["userLevel"].ToString(), out posting.level);
                int.TryParse(characterBoard["likeCount"].ToString(), out posting.like);

                DateTime.TryParse(characterBoard["updateTime"].ToString(), out posting.date);

                posting.nickName = characterBoard["userNickName"].ToString();
                posting.text = characterBoard["desc"].ToString();
            }
        }

        // Only the first page awards ranks: the top three by likes, older first on ties, get
        // highRank 15, 14 and 13, stopping at the first with no likes; likes 9, 5, 0 give 15 and
        // 14 only.
        if (requestPage == 0)
        {
            var list = postings.ToList();

            list.Sort(delegate (KeyValuePair<uint, RatingBoard.Posting> l, KeyValuePair<uint, RatingBoard.Posting> r)
            {
                return (l.Value.like != r.Value.like) ? r.Value.like - l.Value.like : DateTime.Compare(l.Value.date, r.Value.date);
            });

            for (int i = 0, max = (3 <= list.Count) ? 3 : list.Count; i < max; ++i)
            {
                var check = list[i];
                if (0 < check.Value.like)
                {
                    list[i].Value.highRank = (15 - i);
                }
                else
                {
                    break;
                }
            }
        }

        var maxPageCount = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "characterBoardPageCount");

        // Compared with the raw count before language filtering.
        isLastPosting = (characterBoards.Count < maxPageCount);

        // Stamps the time that FirstTime compares against.
        ReceiveTime = TimeHelper.GetServerCurrentTime();

        ChangeState(State.Receive);
    }

    void OnNetworkCallback_Posting(Hashtable result)
    {
        uint characterID = 0u;
        // A reply for another character than the current root is ignored, so a post finished after
        // switching characters is not added.
        if (uint.TryParse(result["characterID"].ToString(), out characterID) &&
            root != null && root.GetID() == characterID)
        {
            uint postingKey = 0u;
            if (uint.TryParse(result["characterBoardKey"].ToString(), out postingKey))
            {
                var posting = new RatingBoard.Posting();
                // In Recent order the new post gets page 0 so it sorts with the newest; in Like
                // order it takes the current requestPage.
                posting.requestPage = (RatingBoard.Order.Recent == order) ? 0 : requestPage;
                posting.userKey = Root.Instance.UserInfo.Key;
                posting.level = Root.Instance.UserInfo.Level;
                posting.nickName = Root.Instance.UserInfo.Nickname;
                posting.date = TimeHelper.GetServerCurrentTime();
                posting.text = postingText;

                // Added locally from the user's own data and re-sorted so it shows without a
                // refetch.
                postings[postingKey] = posting;

                RefreshPosting(currentPageIndex, true);
            }
        }

        // The input returns to the placeholder whether or not the post was added.
        labelPostingText.text = Localization.instance.Get("UI_LABEL_GUILD_MAIN_BOARD_DESC");
    }

    void OnMessageBoxCallback_DeletePosting(int buttonIndex, string data)
    {
        // Only button index 1 deletes; data is the key string passed when the box was shown.
        if (buttonIndex == 1)
        {
            NetworkManager.Instance.Call(OnNetworkCallback_DeletePosting, "CharacterBoardService.deletePosting", uint.Parse(data));
        }
    }

    void OnNetworkCallback_DeletePosting(Hashtable result)
    {
        uint postingKey = 0u;
        // The entry is removed locally only once the server echoes a key that is cached.
        if (uint.TryParse(result["characterBoardKey"].ToString(), out postingKey) && postings.ContainsKey(postingKey))
        {
            postings.Remove(postingKey);

            RefreshPosting(currentPageIndex, true);
        }
    }

    void OnNetworkCallback_LikeCharacterBoard(Hashtable result)
    {
        uint postingKey = 0u;
        if (uint.TryParse(result["characterBoardKey"].ToString(), out postingKey) && postings.ContainsKey(postingKey))
        {
            // Updates the count without re-sorting, so the liked row stays where it is.
            postings[postingKey].like = (int)(long)result["likeCount"];

            RefreshPosting(currentPageIndex, false);
        }
    }

    void OnNetworkCallback_CharacterRating(Hashtable result)
    {
        // Missing fields give 0 users and a 0 rating; the result replaces the cached average for
        // the root.
        var userCount = (result["userCount"] == null) ? 0 : (int)(long)result["userCount"];
        var rating = (result["score"] == null) ? 0f : ((userCount <= 0) ? 0f : (float)(int)(long)result["score"] / (float)userCount);

        if (root != null)
        {
            ratings[root.GetID()] = rating;

            // Records the rating time that OnClickRating checks before allowing another rating.
            GameDataManager.Instance.UpdateCharacterRatingTime(root.GetID());
        }

        RefreshRating();

        goRatingStar.SetActive(false);
    }
#endregion

#region CALLBACK(UGUI)
    void OnClickNextPage(GameObject go)
    {
        // RefreshPosting clamps the index, so Next on the last page and Prev on the first stay
        // put.
        RefreshPosting(currentPageIndex + 1, false);
    }

    void OnClickPrevPage(GameObject go)
    {
        RefreshPosting(currentPageIndex - 1, false);
    }

    void OnClickFirstPage(GameObject go)
    {
        RefreshPosting(0, false);
    }

    void OnClickMorePage(GameObject go)
    {
        // Fetches the next server page, which Receive merges into the cache.
        ChangeState(State.More);
    }

    void OnClickDeletePosting(GameObject go)
    {
        uint postingKey = 0u;
        // RefreshPosting names each row after its board key, and the button sits two levels below
        // the row.
        if (uint.TryParse(go.transform.parent.parent.name, out postingKey) && postings.ContainsKey(postingKey))
        {
            MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "UI_LABEL_RATINGBOARD_POSTING_DELETE_DESC", "NO", "YES", OnMessageBoxCallback_DeletePosting, postingKey.ToString());
        }
    }

    void OnClickLikePosting(GameObject go)
    {
        uint postingKey = 0u;
        if (uint.TryParse(go.transform.parent.parent.name, out postingKey) && postings.ContainsKey(postingKey))
        {
            NetworkManager.Instance.Call(OnNetworkCallback_LikeCharacterBoard, "CharacterBoardService.likeCharacterBoard", postingKey);
        }
    }

    void OnClickPosting(GameObject go)
    {
        if (root != null)
        {
            // Text equal to the placeholder counts as empty; up to 150 characters are filtered,
            // kept in postingText and sent.
            if (!string.IsNullOrEmpty(labelPostingText.text) && labelPostingText.text != Localization.instance.Get("UI_LABEL_GUILD_MAIN_BOARD_DESC"))
            {
                if (labelPostingText.text.Length <= 150)
                {
                    postingText = Root.Instance.FilterChat(labelPostingText.text);

                    NetworkManager.Instance.Call(OnNetworkCallback_Posting, "CharacterBoardService.posting", root.GetID(), Root.Instance.buildSettings.languageType.ToString(), postingText);
                }
                else
                {
                    MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_RATINGBOARD_POSTING_LIMIT_WORD_DESC", "CONFIRM");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_CHATTING_MSG", "CONFIRM");
            }
        }
    }

    void OnClickRating(GameObject go)
    {
        if (root != null)
        {
            // Rating needs the book check from OnEnable and the per-character time check; the
            // picker then opens at state "1" with index 0, one star.
            if (isPossiblePosting)
            {
                if (GameDataManager.Instance.isPossibleCharacterRatingTime(root.GetID()))
                {
                    var state = GetControlComponent<XSUIState>("Rating", goRatingStar);
                    if (state != null)
                    {
                        state.SetActive("1");
                    }
                    ratingStarIndex = 0;
                    goRatingStar.SetActive(true);
                }
                else
                {
                    MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_RATINGBOARD_RATING_LIMIT_TIME_DESC", "CONFIRM");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_RATINGBOARD_RATING_NOTINBOOK_DESC", "CONFIRM");
            }
        }
    }

    void OnClickConfirmRating(GameObject go)
    {
        if (root != null)
        {
            // The zero-based index is sent as a one-based score.
            NetworkManager.Instance.Call(OnNetworkCallback_CharacterRating, "CharacterBoardService.characterRating", root.GetID(), ratingStarIndex + 1);
        }
    }

    void OnClickRatingStar(GameObject go)
    {
        // Star objects are named "Star" plus an index; "Star2" gives index 2 and state "3". A
        // failed parse sets ratingStarIndex to 0.
        if (int.TryParse(go.name.Replace("Star", string.Empty), out ratingStarIndex))
        {
            var state = GetControlComponent<XSUIState>("Rating", goRatingStar);
            if (state != null)
            {
                state.SetActive((ratingStarIndex + 1).ToString());
            }
        }
    }

    void OnCheckOrder(UICheckbox checkbox)
    {
        if (checkbox.isChecked)
        {
            // Tests the first two Order values by name against the checkbox name; a match restarts
            // at FirstTime, which re-sorts the cache in the new order unless the data is stale or
            // forced.
            for (int i = 0, max = 2; i < max; ++i)
            {
                if (checkbox.gameObject.name.Contains(((RatingBoard.Order)i).ToString()))
                {
                    order = (RatingBoard.Order)i;

                    ChangeState(State.FirstTime);
                    break;
                }
            }
        }
    }

    void OnClickImpossiblePosting(GameObject go)
    {
        MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_RATINGBOARD_POSTING_NOTINBOOK_DESC", "CONFIRM");
    }
#endregion

    /// <summary>
    /// Fills the header from the given character, which can differ from root, the root of its
    /// chain.
    /// </summary>
    void RefreshCharacter(DataActor data)
    {
        if (data != null)
        {
            var goInfo = GetControlGameObject("Info", gameObject);
            if (goInfo != null)
            {
                var componentFrameLow = GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", goInfo);
                if (componentFrameLow != null)
                {
                    componentFrameLow.Setup(data.GetID());
                }

                goInfo = GetControlGameObject("CharacterInfo", goInfo);
                if (goInfo != null)
                {
                    var componentLabel = GetControlComponent<UILabel>("labelName", goInfo);
                    if (componentLabel != null)
                    {
                        componentLabel.text = data.GetNAME();
                    }

                    var compoentTitle = GetControlComponent<UISprite>("IconArenaTitle", goInfo);
                    if (compoentTitle != null)
                    {
                        // The class type is cast to EClassType and its name used as the sprite
                        // name.
                        compoentTitle.spriteName = ((EClassType)(int)data.GetECLASSTYPE()).ToString();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The slider shows the average out of 5 and the label one decimal, e.g. 4.2 gives 0.84 and
    /// "4.2"; an unknown root shows 0.
    /// </summary>
    void RefreshRating()
    {
        if (root != null)
        {
            var goInfo = GetControlGameObject("Info", gameObject);
            if (goInfo != null)
            {
                goInfo = GetControlGameObject("CharacterInfo", goInfo);
                if (goInfo != null)
                {
                    var rating = !ratings.ContainsKey(root.GetID()) ? 0f : ratings[root.GetID()];

                    var componentSlider = GetControlComponent<UISlider>("sliderRating", goInfo);
                    if (componentSlider != null)
                    {
                        componentSlider.sliderValue = rating / 5f;
                    }

                    var componentLabel = GetControlComponent<UILabel>("labelRating", goInfo);
                    if (componentLabel != null)
                    {
                        componentLabel.text = rating.ToString("0.0");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills one row object from a posting.
    /// </summary>
    void RefreshSinglePosting(Transform child, RatingBoard.Posting data)
    {
        var goInfo = GetControlGameObject("User", child.gameObject);
        if (goInfo != null)
        {
            var componentLabel = GetControlComponent<UILabel>("labelName", goInfo);
            if (componentLabel != null)
            {
                componentLabel.text = data.nickName;
            }
			
            componentLabel = GetControlComponent<UILabel>("labelLevel", goInfo);
            if (componentLabel != null)
            {
                componentLabel.text = string.Format("{0}Lv", data.level);
            }

            // The rank badge shows only for highRank above 0, using sprite names like Rank_15.
            var componentSprite = GetControlComponent<UISprite>("Sprite (Rank_15)", goInfo);
            if (componentSprite != null)
            {
                componentSprite.gameObject.SetActive(0 < data.highRank);

                if (0 < data.highRank)
                {
                    componentSprite.spriteName = string.Format("Rank_{0}", data.highRank);
                }
            }
        }

        goInfo = GetControlGameObject("Func", child.gameObject);
        if (goInfo != null)
        {
            var go = GetControlGameObject("btnLike", goInfo);
            if (go != null)
            {
                // Like is hidden on the user's own postings and at 99999 likes; delete shows only
                // on the user's own.
                go.SetActive(data.like < 99999 && data.userKey != Root.Instance.UserInfo.Key);
            }

            go = GetControlGameObject("btnDelete", goInfo);
            if (go != null)
            {
                go.SetActive(data.userKey == Root.Instance.UserInfo.Key);
            }
        }

        var component = GetControlComponent<UILabel>("labelLike", child.gameObject);
        if (component != null)
        {
            component.text = data.like.ToString();
        }

        var componentText = GetControlComponent<UILabel>("labelDesc", child.gameObject);
        if (componentText != null)
        {
            componentText.text = data.text;

            // Passes the measured text bounds and 20f to the row's VariableBackground so the
            // background fits the text.
            var componentVariable = child.GetComponentInChildren<VariableBackground>();
            if (componentVariable != null)
            {
                var boundsContainer = NGUIMath.CalculateRelativeWidgetBounds(child, componentText.transform).size;
                componentVariable.Variable(boundsContainer, 20f, true, false);
            }
        }
    }

    void RefreshPosting(int pageIndex, bool sort)
    {
        if (sort)
        {
            sortedList = postings.ToList();

            // Order is highRank descending, then lower requestPage first so pages from More follow
            // earlier ones; within a page Recent puts newer dates first, and Like puts more likes
            // first, then older dates.
            sortedList.Sort(delegate (KeyValuePair<uint, RatingBoard.Posting> l, KeyValuePair<uint, RatingBoard.Posting> r)
            {
                if (l.Value.highRank != r.Value.highRank)
                {
                    return r.Value.highRank - l.Value.highRank;
                }

                switch (order)
                {
                    case RatingBoard.Order.Recent:
                    {
                        if (r.Value.requestPage != l.Value.requestPage)
                        {
                            return l.Value.requestPage - r.Value.requestPage;
                        }

                        return DateTime.Compare(r.Value.date, l.Value.date);
                    }

                    case RatingBoard.Order.Like:
                    {
                        if (l.Value.requestPage != r.Value.requestPage)
                        {
                            return l.Value.requestPage - r.Value.requestPage;
                        }

                        return (l.Value.like != r.Value.like) ? r.Value.like - l.Value.like :
                            DateTime.Compare(l.Value.date, r.Value.date);
                    }
                }

                return r.Value.highRank - l.Value.highRank;
            });

            // Ceiling division, e.g. 23 postings and 10 rows give 2 + 1 = 3 pages; the clamp keeps
            // at least one page so an empty list shows "1 / 1".
            totlaPageCount = (postingCountPerPage <= 0) ? 0 : sortedList.Count / postingCountPerPage + ((sortedList.Count % postingCountPerPage <= 0) ? 0 : 1);
            totlaPageCount = Mathf.Clamp(totlaPageCount, 1, totlaPageCount);
        }

        pageIndex = Mathf.Clamp(pageIndex, 0, totlaPageCount - 1);

        var rootTransform = table.transform;
        for (int i = 0, max = rootTransform.childCount; i < max; ++i)
        {
            var child = rootTransform.GetChild(i);

            // Flat index into sortedList, e.g. page 2 with 10 rows makes row 3 show entry 23; rows
            // past the end are hidden.
            var index = pageIndex * postingCountPerPage + i;

            child.gameObject.SetActive(index < sortedList.Count);
            if (index < sortedList.Count)
            {
                // The row name carries the board key read back by the like and delete handlers.
                child.gameObject.name = sortedList[index].Key.ToString();

                var posting = sortedList[index].Value;
                RefreshSinglePosting(child, posting);
            }
        }

        table.repositionNow = true;
        // The scroll resets only on a page change or when FirstTime forced it.
        if (currentPageIndex != pageIndex || isForceRespositionPosting)
        {
            draggablePanel.ResetPosition();

            isForceRespositionPosting = false;
        }
        currentPageIndex = pageIndex;

        var goControl = GetControlGameObject("Page", gameObject);
        if (goControl != null)
        {
            var labelPage = GetControlComponent<UILabel>("labelPage", goControl);
            if (labelPage != null)
            {
                labelPage.text = string.Format("{0} / {1}", currentPageIndex + 1, totlaPageCount);
            }

            var btnFirst = GetControlGameObject("btnFirst", goControl);
            if (btnFirst != null)
            {
                btnFirst.SetActive(0 < currentPageIndex);
            }

            var btnMore = GetControlGameObject("btnMore", goControl);
            if (btnMore != null)
            {
                // More shows only on the last cached page while the server may still have further
                // pages.
                btnMore.SetActive(!isLastPosting && !((currentPageIndex + 1) < totlaPageCount));
            }
        }
    }
}
