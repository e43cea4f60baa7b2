/*
 * Drives the lobby backdrop. On enable it freezes the drag panel's widgets and shows or hides
 * disabledObjects depending on whether the user is a visitor. Non-visitors also get the content
 * tutorial coroutine and the floating SDK menu, which is hidden again on disable. Each frame it
 * keeps lobby actors between two bounding boxes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UILobbyBackground : UIManager
{
	public GameObject[] charactersPos;
	public GameObject boundingBoxL;
	public GameObject boundingBoxR;
    public GameObject[] disabledObjects;

    public UIPanel dragpanel;

    public GameObject[] arrowSlot;

	void Awake()
    {
        base.Awake();
	}

	void OnEnable()
    {
        // Widgets stay static unless the tutorial finds open content, which turns this off so the
        // panel can scroll.
        dragpanel.widgetsAreStatic = true;
        SetLobbyBackground();
		if (!Root.IsVisitUser)
        {
			StartCoroutine("ContentsOpenTutorial");
			FenvirioSDKManager.ShowFloatingMenu();
		}

		if(Root.Instance.disableSystemUI != null)
		{
			Root.Instance.disableSystemUI.DisableNavUI();
		}
	}

	void OnDisable()
	{
		FenvirioSDKManager.HideFloatingMenu();
    }

    void Start()
    {
        
    }

    void Update()
    {
		CharacterPosCheck ();
    }

	/// <summary>
	/// Visitors get every entry in disabledObjects hidden; other users get all of them shown.
	/// </summary>
	void SetLobbyBackground()
	{
		if (Root.IsVisitUser) {
			for (int i = 0; i < disabledObjects.Length; i++) {
				disabledObjects [i].SetActive (false);
			}
		} else {
			for (int i = 0; i < disabledObjects.Length; i++) {
				disabledObjects [i].SetActive (true);
			}
		}
	}

	/// <summary>
	/// Waits 0.1 s and then until the loading screen is gone, so the arrows appear over the lobby
	/// itself.
	/// </summary>
	IEnumerator ContentsOpenTutorial()
	{
        yield return new WaitForSeconds(0.1f);
        while (Root.Instance.CommonUIManager.sceneLoading.gameObject.activeSelf)
        {
            yield return null;
        }

        bool startTutorial = false;
        // Checks content indices 0, 1, 2 and 5, skipping 3 and 4. Each arrow is hidden first and
        // shown again only if its content is open. Null slots are skipped, but arrowSlot needs at
        // least six entries.
        for (int i = 0; i <= 5; i++)
        {
            if (i == 4 || i == 3)
                continue;

            if (arrowSlot[i] != null)
            {
                arrowSlot[i].SetActive(false);
                if (GameDataManager.Instance.IsOpenContents(i))
                {
                    Debug.Log(((EContentsByLastDungeon)i).ToString() + " : StartContentsTutorial");
                    arrowSlot[i].SetActive(true);
                    startTutorial = true;
                    dragpanel.widgetsAreStatic = false;
                }
            }
        }

        if (startTutorial == true)
        {
            UIDraggablePanel dragPanel = this.gameObject.GetComponentInChildren<UIDraggablePanel>();
            // Scrolls the panel from 0.5 to 0.98 in 25 steps of 0.02 s, showing the newly opened
            // content arrows.
            for (int i = 25; i < 50; i++)
            {
                dragPanel.SetDragAmount((i / 50.0f), 0f, false);
                yield return new WaitForSeconds(0.02f);
            }
        }
        yield return null;
	}

	/// <summary>
	/// An actor past the left box, unless it is running out, is placed 0.1 to the box's right and
	/// turned back, and the right-box check is then skipped for it. The right box applies to every
	/// actor, including those running out.
	/// </summary>
	void CharacterPosCheck()
	{
		for (int j = 0; j < charactersPos.Length; j++)
		{
			if (charactersPos [j].transform.childCount > 0) {
				LobbyActor[] actors = charactersPos [j].GetComponentsInChildren<LobbyActor> ();
				for (int i = 0; i < actors.Length; i++) {
					if (boundingBoxL.activeSelf && boundingBoxL.transform.position.x > actors [i].transform.position.x && actors[i].state != LobbyActor.Action.RunOut) {
						actors [i].transform.position = new Vector3 (boundingBoxL.transform.position.x + 0.1f, actors [i].transform.position.y, actors [i].transform.position.z);
						actors [i].TurnBack ();
						continue;
					}
					if (boundingBoxR.activeSelf && boundingBoxR.transform.position.x < actors[i].transform.position.x) {
						actors [i].transform.position = new Vector3 (boundingBoxR.transform.position.x - 0.1f, actors [i].transform.position.y, actors [i].transform.position.z);
						actors [i].TurnBack ();
					}
				}
			}
		}
	}

}
