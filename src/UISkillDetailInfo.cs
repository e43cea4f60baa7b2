/*
 * Fills a skill tooltip's title, description and optional cooldown label, at the character's skill
 * level when a CharInfo is given and at level 1 otherwise.
 */
using UnityEngine;

public class UISkillDetailInfo : MonoBehaviour {

    public UILabel labelTitle;
    public UILabel labelDesc;
    public UILabel labelCoolTime;
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// With a character, a level of 0 or below omits the Lv suffix and describes level 1, while the
    /// cooldown uses that level unchanged. For example, level 3 gives "Name Lv 3" with the level 3
    /// description.
    /// </summary>
    public void Setup(DataSkill data, CharInfo info = null)
    {
        if (info != null)
        {
            int idxLv = info.GetSkillIndex(data.GetID());
            int level = info.GetSkillLevel(idxLv);

            labelTitle.text = data.GetNAME();

            // 스킬레벨
			if (level > 0)
			{
				labelTitle.text += " Lv " + level;
            }

            labelDesc.text = GameHelper.GetSkillDesc(data.GetID(), level <= 0 ? 1 : level);
        }
        else
        {
            labelTitle.text = data.GetNAME();
            labelTitle.text += " Lv 1"; // 기본 스킬레벨 1로 표기
            labelDesc.text = GameHelper.GetSkillDesc(data.GetID(), 1);
        }

        // The cooldown label is optional; when it isn't assigned, only the title and description
        // are set.
        if (labelCoolTime != null)
        {
            if (info != null)
            {
                int idxLv = info.GetSkillIndex(data.GetID());
                int level = info.GetSkillLevel(idxLv);

                labelCoolTime.text = "(" + GameHelper.GetSkillCoolTimeDesc(data.GetID(), level) + ")";
            }
            else
            {
                labelCoolTime.text = "(" + GameHelper.GetSkillCoolTimeDesc(data.GetID(), 1) + ")";
            }
        }

    }
}
