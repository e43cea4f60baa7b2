/*
 * Switches a catalogue window between a character tab and an equipment tab by checking the
 * matching tab box and activating the same-named state on uiState. Saving the window records the
 * tab and each pane's selected id. Restoring writes them back, reselects the tab and forwards the
 * restore message to every child of uiState. usingAssetBundles reports the bundles the window
 * needs, and the nested Category classes hold the per-type lists and line ranges the detail panes
 * build.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICharacterBook : UIManager
{
    public UIBookDetailCharacter uiCharacter;	// 캐릭터 도감
    public UIBookDetailItem uiEquipment;	// 장비품 도감

    public XSUIState uiState;	// 탭에 따라 월드용 UI 캐릭터로 보여주기.

    public UICheckbox[] bookTab;	// 상단의 탭

    enum Book { Character, Item };
    Book currentTab = Book.Character;

    /// <summary>
    /// Acts only for a box that became checked and whose object name contains a tab name,
    /// "Character" or "Item".
    /// </summary>
    void OnTabBook(UICheckbox checkbox)
    {
        for (int i = 0; i <= 1; ++i)
        {
            if (checkbox.isChecked && checkbox.gameObject.name.Contains(((Book)i).ToString()))
            {
                ChangeBookTab((Book)i, false);
                break;
            }
        }
    }
    /// <summary>
    /// force re-applies the check even when the box is already checked. The state name passed to
    /// uiState is the enum name, so the states are looked up by "Character" or "Item".
    /// </summary>
    void ChangeBookTab(Book tab, bool force)
    {
        if (!bookTab[(int)tab].isChecked || force)
        {
            bookTab[(int)tab].optionCanBeNone = true;
            bookTab[(int)tab].isChecked = true;
            bookTab[(int)tab].optionCanBeNone = false;
        }
        currentTab = tab;
        uiState.SetActive(currentTab.ToString());
    }

    void OnSaveWindow(UIWindowManager.saveUIWindow w)
    {
        saveData sd = new saveData();
        sd.tab = currentTab;
        sd.selectedCharacterID = uiCharacter.targetID;
        sd.selectedEquipmentID = uiEquipment.targetID;
        w.data = sd;
    }
    void OnRestoreWindow(UIWindowManager.saveUIWindow w)
    {
        // The ids are written back before the tab is reselected, and each child of uiState then
        // receives the same restore message.
        saveData sd = (saveData)w.data;
        currentTab = sd.tab;
        uiCharacter.targetID = sd.selectedCharacterID;
        uiEquipment.targetID = sd.selectedEquipmentID;

        ChangeBookTab(currentTab, true);

        for (int i = 0; i < uiState.transform.childCount; i++)
        {
            uiState.transform.GetChild(i).SendMessage("OnRestoreWindow", w, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnClickChat(GameObject go)
    {
        Messenger.Broadcast("OnShowChatting", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void Start()
    {
        ChangeBookTab(currentTab, true);
    }

    void OnEnable()
    {
    }
    void OnDisable()
    {
    }

    /// <summary>
    /// Collects bundle names into a set, so duplicates collapse. The character frame's load request
    /// adds its bundle and its injected bundles. When the asset name has an underscore, the request
    /// also adds "XSTexture_" plus the text between the first and second underscores. Finally, the
    /// material names of each child panel's draw calls are mapped to the texture bundles that
    /// contain them.
    /// </summary>
    public override HashSet<string> usingAssetBundles
    {
        get
        {
            HashSet<string> assetBundleNames = new HashSet<string>();

            XSAssetBundle.AssetRequest req = uiCharacter.characterFrame.request;
            if (req != null)
            {
                assetBundleNames.Add(req.bundleName);
                foreach (var injName in req.injectBundles)
                {
                    assetBundleNames.Add(injName);
                }
                string[] assets = req.assetName.Split('_');
                if (assets.Length > 1)
                {
                    string atlasBundleName = "XSTexture_" + assets[1];
                    assetBundleNames.Add(atlasBundleName);
                }
            }

            var panels = gameObject.GetComponentsInChildren<UIPanel>();
            foreach (var p in panels)
            {
                var materialNames = new HashSet<string>();

                var drawcalls = p.drawCalls;
                for (int i = 0, imax = drawcalls.size; i < imax; ++i)
                {
                    UIDrawCall dc = drawcalls.buffer[i];
                    if (dc.material != null)
                    {
                        materialNames.Add(dc.material.name);
                    }
                }
                var bundles = XSAssetBundleManager.Instance.GetBundlesIncludingAssets(XSAssetBundle.Type.Texture, materialNames);
                foreach (var bundleName in bundles)
                {
                    assetBundleNames.Add(bundleName);
                }
            }
            return assetBundleNames;
        }
    }

    /// <summary>
    /// Line layout for one catalogue type: itemCount counts slots including the header line,
    /// firstLineIdx is the header line and lastLineIdx is the last item line.
    /// </summary>
    public class Category
    {
        public int itemCount;
        public int firstLineIdx;
        public int lastLineIdx;
        public Category()
        {
            itemCount = 0;
            firstLineIdx = 0;
            lastLineIdx = 0;
        }
    }
    public class CharacterCategory : Category
    {
        public List<DataActor> list { get; private set; }
        public Dictionary<uint, List<DataActor>> dic;
        public CharacterCategory()
        {
            dic = new Dictionary<uint, List<DataActor>>();
            list = new List<DataActor>();
        }
    }
    /// <summary>
    /// dic groups entries by base item id, and list holds the one shown entry per group.
    /// </summary>
    public class EquipItemCategory : Category
    {
        public List<DataEquipment> list { get; private set; }
        public Dictionary<uint, List<DataEquipment>> dic;
        public EquipItemCategory()
        {
            dic = new Dictionary<uint, List<DataEquipment>>();
            list = new List<DataEquipment>();
        }
    }

    /// <summary>
    /// Stored as the window's save data and cast back on restore.
    /// </summary>
    class saveData
    {
        public Book tab;
        public uint selectedCharacterID;
        public uint selectedEquipmentID;
    }
}
