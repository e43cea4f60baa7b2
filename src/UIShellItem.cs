/*
 * Shows one reward entry by switching the type state to the gold, item or character view chosen
 * from the reward id. Setup fills the matching frame and records the id.
 */
using UnityEngine;

public class UIShellItem : MonoBehaviour
{
    #region SerializeField

    public XSUIState type = null;

    public XSUIState state = null;

    public UIItemFrame itemFrame = null;

    public UICharacterFrameLow characterFrame = null;

    public UILabel labelGold = null;

	#endregion SerializeField
	#region Field
	public uint id;
	public int count;
	#endregion Field

	#region Function
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

    public void Setup(uint id ,int value = 0)
    {
        // Ids whose reward type matches no case leave the type state unchanged but are still
        // stored in id.
        switch (GameHelper.GetBattleRewardTypeByID(id))
        {
            case EBattleRewardType.Gold:
                var go = type.SetActive("Gold");
                // The gold view prints the id itself with a plus sign; value is not used in this
                // case.
                labelGold.text = "+" + id;
                break;
            case EBattleRewardType.Equipment:
                var go1 = type.SetActive("Item");
                itemFrame.Setup(DataEquipment.GetByID(id),value, UIItemFrame.EStateCurrent.Normal, true);
                // The frame object is renamed to the id so the id can be read back from its name.
                itemFrame.gameObject.name = id.ToString();
                break;
            case EBattleRewardType.Character:
                var go2 = type.SetActive("Character");
                UIManagerHelper.SetCharacterFrameLowByID(characterFrame.gameObject, id, true, true);
                characterFrame.gameObject.name = id.ToString();
                break;
            case EBattleRewardType.Material:
                var go3 = type.SetActive("Item");
                itemFrame.Setup(DataMaterial.GetByID(id),value, UIItemFrame.EStateCurrent.Normal, true);
                itemFrame.gameObject.name = id.ToString();
                break;
            default:
        	    break;
        }

        // Only id is set here; count is not assigned by Setup.
        this.id = id;
    }
	#endregion Function
}
