/*
 * Lists event missions whose reward has not been claimed, using a draggable inventory panel. Each
 * time the panel is enabled, OnEnable rebuilds the filtered list and passes its count to
 * BuildInventory, which calls OnRefreshEventItem for each line to fill or hide that line's slots.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UILobbyEvent : MonoBehaviour
{
  public XSUIDraggablePanelInventory panel;
  public UILabel labelEmptyDesc;

  private List<CompletionInfo> listCompletionInfo = new List<CompletionInfo>();

  private void OnRefreshEventItem(XSUIDraggablePanelInventory.Line line)
  {
    for (int i = 0; i < line.go.Length; i++)
    {
      // 필요 없는 아이템은 안보이게 한다.
      int idx = line.idx * line.go.Length + i;
      if (idx < listCompletionInfo.Count)
      {
        line.go[i].name = listCompletionInfo[idx].id.ToString();
        line.go[i].SetActive(true);

        UIMissionItem missionItem = line.go[i].GetComponent<UIMissionItem>();
        missionItem.RefreshMissionItem(listCompletionInfo[idx]);
      }
      else
      {
        line.go[i].SetActive(false);
      }
    }
  }

  void OnEnable()
  {
    listCompletionInfo = Root.Instance.UserInfo.GetCompletionByCategory(2); //이벤트 미션 데이터 가져옴
    listCompletionInfo = listCompletionInfo.FindAll(c => c.rewardState == 0 && c.type >= 29 && c.type <= 30); //객관 보상이 미 수령 상태인것만 가져옴.

    labelEmptyDesc.gameObject.SetActive(listCompletionInfo.Count <= 0);

    panel.BuildInventory(listCompletionInfo.Count, OnRefreshEventItem, this.gameObject);
  }

  void Start()
  {
  }

  void Update()
  {
  }
}
