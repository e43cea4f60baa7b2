/*
 * Holds one equipment slot's data for a UI frame: equipment ID, position index and an optional
 * owned item. Clicking it broadcasts a request to show item details. Setup fills the fields from
 * the caller, and Reset clears the ID and item and empties the frame's visuals. OnClickItem picks
 * which message to send from two things: whether an owned item is present, and whether a dungeon
 * system instance exists.
 */
using UnityEngine;

public class UIEquipmentFrame : UIManager
{
	[HideInInspector]
	public uint ID;		// 道具的id
	public int index;
	public DataEquipment data;
	public EquipItem item;

    public override void Awake()
    {
        base.Awake();
    }
    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    public void Setup(uint id, int index, EquipItem item = null)
    {
        // The equipment table row is looked up from the ID, so data follows whatever ID is passed
        // in.
        this.data = DataEquipment.GetByID(id);
        this.ID = id;
        this.index = index;
        this.item = item;
    }

    public void Reset()
    {
        // Reset leaves index and data unchanged. It clears only the ID and item, removes every
        // child under JewelPosition, restores the frame sprite and hides the enchant label.
        this.ID = 0;
        this.item = null;

        GameObjectHelper.DestroyAllChild(GetControlGameObject("JewelPosition", gameObject));

        GetControlComponent<UISprite>("imgItemFrame", gameObject).spriteName = "E";
        GetLabel("EnchantValue", null).gameObject.SetActive(false);
    }

    void OnClickItem()
    {
        // With no item, an ID of 0 counts as an empty frame and nothing is broadcast. Inside a
        // dungeon the slot index is sent instead of the ID.
        if(item == null)
        {
            if(this.ID > 0)
            {
                if(DungeonSystem.Instance != null)
                {
                    Messenger<int>.Broadcast("OnShowItemDetailByGetDungeon", this.index, MessengerMode.DONT_REQUIRE_LISTENER);
                }
                else
                {
                    Messenger<uint>.Broadcast("OnShowItemDetailByID", this.ID, MessengerMode.DONT_REQUIRE_LISTENER);
                }
            }
        }
        else
        {
            // The bool sent with the item is false inside a dungeon and true everywhere else.
            if(DungeonSystem.Instance != null)
            {
                Messenger<EquipItem, bool, GameObject>.Broadcast("OnShowItemDetailByItem", this.item, false, gameObject, MessengerMode.DONT_REQUIRE_LISTENER);
            }
            else
            {
                Messenger<EquipItem, bool, GameObject>.Broadcast("OnShowItemDetailByItem", this.item, true, gameObject, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }

        // This runs on every click, even for an empty frame, and needs the frame to have a parent
        // transform.
        UIGrid grid = this.transform.parent.GetComponent<UIGrid>();
        if(grid != null)
        {
            grid.Reposition();
        }
    }
}
