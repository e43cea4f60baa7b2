/*
 * Turns Unity touch input, or the left mouse button when no touches exist, into TouchStatus
 * records that callers read after Update each frame. Update first flags every tracked record for
 * deletion, and any record that gets input this frame clears its flag. Records still flagged are
 * cleared and moved to inputDelList, which also serves as a pool for the next new touch.
 * inputFindList maps finger IDs to live records and inputDataList keeps them in order. New presses
 * inside the registered ignore rectangles are not tracked, and Update must be called once per
 * frame to keep the lists current.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TouchInputManager
{
	//單次觸控狀態(起始螢幕座標,當前螢幕座標,狀態(phase))
	public class TouchStatus
	{
		/// <summary>
		/// Set when the record should be dropped at the end of Update; SetTouch clears it.
		/// </summary>
		bool        delete;
		int 		fingerID;
		Vector2		beginPosition;
		Vector2 	endPositon;
		float		beginTime;
		TouchPhase	touchPhase;
		
		public TouchStatus()
		{
			Clear();
		}
	
		public void SetDelete()
		{
			 delete = true;
		}
		public bool GetDelete()
		{
			 return delete;
		}
		public int GetFingerID()
		{
			 return fingerID;
		}
		public Vector2 GetBeginPosition()
		{
			 return beginPosition;
		}
		public Vector2 GetEndPosition()
		{
			 return endPositon;
		}
		public float GetBeginTime()
		{
			 return beginTime;
		}
		public TouchPhase GetTouchPhase()
		{
			 return touchPhase;
		}
		
		public void SetTouch(int fingerID, TouchPhase phase, Vector2 position)
		{
            ///當按下按鍵時自動清空
			delete = false;
			this.fingerID = fingerID;  //按鍵id
			touchPhase = phase;        //按鍵狀態
			
			switch(touchPhase)
			{
			case TouchPhase.Began:
				beginPosition = position;
				endPositon = position;
				beginTime = Time.time;
				break;
			case TouchPhase.Stationary:
			case TouchPhase.Moved:
				endPositon = position;
				
				break;
			case TouchPhase.Canceled:
			case TouchPhase.Ended:
				endPositon = position;
				
				break;
			}
			
            ///判斷按的時間長短，phase為靜止時持續10秒
			if (beginTime < Time.time - 10 && touchPhase == TouchPhase.Stationary)
			{
				delete = true;
			}
		}
		
		public void Clear()
		{
			delete = false;
			fingerID = -1;
			// Resetting fingerID to -1 is how Update tells records that still need unregistering
			// from records already recycled.
			beginPosition = Vector3.zero;
			endPositon = Vector3.zero;
			beginTime = 0;
			touchPhase = TouchPhase.Began;
		}
	}
	
	private TouchStatus			        tempTouchStatus;
	
	private List<TouchStatus>	        inputDataList = new List<TouchStatus>();
	private List<TouchStatus>	        inputDelList = new List<TouchStatus>();
	/// <summary>
	/// The Hashtable indexer returns null for a missing key, and Update relies on this to tell a
	/// new finger from a tracked one.
	/// </summary>
	private Hashtable			        inputFindList = new Hashtable();
	
	/// <summary>
	/// Never assigned, so the mouse is tracked under finger ID 0.
	/// </summary>
	private int					        mouseFingerID;
				
	private float				        objectDestoryTime;
	private float				        objectDestoryLimitTime;
    private Dictionary<string, Rect>    ignoreRect = new Dictionary<string, Rect>();
    /// <summary>
    /// The most fingers read per frame. The constructor sets it to 1, so only Input.GetTouch(0) is
    /// read.
    /// </summary>
    private int touchCount;
    private bool enable = true;

	public TouchInputManager()
	{
        ///支援幾指
        touchCount = 1;
		objectDestoryTime = 0.0f;
		objectDestoryLimitTime = 300.0f;
	}

	//釋放多餘的記憶體
	public void DeleteListBuffer(int startIndex)
	{
		// Does nothing when the pool holds startIndex or fewer records; otherwise removes every
		// pooled record from startIndex onward.
		if (inputDelList.Count <= startIndex)	return;
		
		for (int i = startIndex; i < inputDelList.Count; i++)
		{
			tempTouchStatus = (TouchStatus)inputDelList[i];
		}
		inputDelList.RemoveRange(startIndex, inputDelList.Count - startIndex);
	}

	public void ClearBuffer()
	{
		inputFindList.Clear();
		inputDataList.Clear();
		inputDelList.Clear();
	}

	public void Update()
	{
		foreach (TouchStatus input in inputDataList)
		{
			input.SetDelete();
		}

		if (enable)
		{
			if (Input.touchCount > 0)
			{
				int maxTouchCount = Input.touchCount;
				
				// Caps the fingers read at touchCount. Example: with three fingers down and
				// touchCount 1, only index 0 is read.
				if (maxTouchCount > 0 && maxTouchCount>touchCount)	maxTouchCount = touchCount;
				
				for (int i = 0; i < maxTouchCount; i++)
				{
					Touch input = Input.GetTouch(i);
					
					// A tracked finger is updated in any phase and at any position. Only a Began
					// outside the ignore rectangles starts a new record, so a finger that first
					// lands in a rectangle stays untracked even after it slides out.
					tempTouchStatus = (TouchStatus)inputFindList[input.fingerId];

					if (tempTouchStatus != null)
					{
						tempTouchStatus.SetTouch(input.fingerId, input.phase, input.position);
					}
					else if (input.phase == TouchPhase.Began && !InIgnoreRect(input.position))
					{
						// Reuses a pooled record when one exists instead of allocating a new one.
						if (inputDelList.Count > 0)
						{
							tempTouchStatus = inputDelList[0];
							inputDelList.RemoveAt(0);
						}
						else
						{
							tempTouchStatus = new TouchStatus();
						}
						
						tempTouchStatus.SetTouch(input.fingerId, input.phase, input.position);
						inputDataList.Add(tempTouchStatus);
						inputFindList[input.fingerId] = tempTouchStatus;
					}
				}				
			}
			else
			{
				// Mouse input is read only when there are no touches. A release sets Ended on that
				// frame; on the next frame nothing refreshes the record, so it is recycled one
				// frame after the release.
				tempTouchStatus = (TouchStatus)inputFindList[mouseFingerID];

				if (Input.GetMouseButtonDown(0))
				{
					if (tempTouchStatus != null)
					{
						tempTouchStatus.SetTouch(mouseFingerID, TouchPhase.Began, new Vector2(Input.mousePosition.x, Input.mousePosition.y));
					}
					else if (!InIgnoreRect(Input.mousePosition))
					{
						if (inputDelList.Count > 0)
						{
							tempTouchStatus = inputDelList[0];
							inputDelList.RemoveAt(0);
						}
						else
						{
							tempTouchStatus = new TouchStatus();
						}

						tempTouchStatus.SetTouch(mouseFingerID, TouchPhase.Began, new Vector2(Input.mousePosition.x, Input.mousePosition.y));
						inputDataList.Add(tempTouchStatus);
						inputFindList[mouseFingerID] = tempTouchStatus;
                    }
				}
				else if (Input.GetMouseButtonUp(0))
				{
					if (tempTouchStatus != null)
					{
						tempTouchStatus.SetTouch(mouseFingerID, TouchPhase.Ended, new Vector2(Input.mousePosition.x, Input.mousePosition.y));
					}
				}
				else if (Input.GetMouseButton(0))
				{
					if (tempTouchStatus != null)
					{
						tempTouchStatus.SetTouch(mouseFingerID, TouchPhase.Moved, new Vector2(Input.mousePosition.x, Input.mousePosition.y));
					}				
				}
			}
		}
		
		foreach (TouchStatus input in inputDataList)
		{
			// The Contains check stops a record from entering the pool twice.
			if (input.GetDelete() == true && inputDelList.Contains(input)==false)
			{
				inputDelList.Add(input);
			}
		}

		foreach (TouchStatus input in inputDelList)
		{
			// A fingerID above -1 marks a record not yet cleared. Clearing it here removes it from
			// both live lists but keeps it in the pool.
			if (input.GetFingerID() > -1)
			{
				inputFindList.Remove(input.GetFingerID());
				inputDataList.Remove(input);
				input.Clear();
			}
		}
		
		// Only when more than one finger is allowed, every objectDestoryLimitTime seconds (300)
		// the pool is cut back to one record.
		if (touchCount>1)
		{
			objectDestoryTime += Time.deltaTime;
			
			if (objectDestoryTime >= objectDestoryLimitTime)
			{
				objectDestoryTime = 0.0f;

				if (inputDelList.Count > 1)
				{
					DeleteListBuffer(1);
				}	

			}
		}
	}

	public int GetTouchStatusCount()
	{
		return inputDataList.Count;
	}

	public TouchStatus GetTouchStatus(int index)
	{
		// Returns null for an out-of-range index instead of throwing.
		if (index < 0 || index >= inputDataList.Count)	return null;
		
		return (TouchStatus)inputDataList[index];
	}
	
	//找輸入狀態(最早按下的按鍵)
	public TouchStatus GetFirstTouchStatus(TouchPhase touchPhase)
	{
		int total = GetTouchStatusCount();
		
		if (total <= 0)	return null;
		
		TouchStatus status = null;
		TouchStatus touchStatus = null;
		
		// Keeps the record with the earliest beginTime among those in the requested phase; when
		// times are equal, the earlier list entry wins.
		for (int i = 0; i < total; i++)
		{
            ///index找IO輸入狀態
            status = (TouchStatus)GetTouchStatus(i);
			
			//phase符合條件
			if (status != null && status.GetTouchPhase()==touchPhase)
			{
				//無touchStatus
				if (touchStatus == null)
				{
					touchStatus = status;
				}
				
				//status較早按下，改用status
				if (touchStatus != null &&status.GetBeginTime() < touchStatus.GetBeginTime())
				{
					touchStatus = status;
				}
			}
		}
		
		return touchStatus;
	}

	//觸控是否在區域內
	public bool InIgnoreRect(Vector2 pos)
	{
		// Touch and mouse positions count y from the bottom, while the rectangles count it from
		// the top. Example: on a 1080-pixel-high screen, y 100 becomes 980 before the test.
		pos.y = Screen.height - pos.y;
		
		foreach (Rect rect in ignoreRect.Values)
		{
			if (rect.Contains(pos))
			{
				return true;
			}
		}
		
		return false;
    }
    /// <summary>
    /// 觸控是否在區域內
    /// </summary>
    public bool InIgnoreRect(Vector3 pos)
	{
		// Applies the same flip to mouse positions; the containment test ignores z.
		pos.y = Screen.height - pos.y;

		foreach (Rect rect in ignoreRect.Values)
		{
			if (rect.Contains(pos))
			{
				return true;
			}
		}

		return false;
	}

    //設定不吃event的區域
	public bool AddIgnoreRect(string key , Rect uiRect)
	{
		// Keys must be unique. A repeated key returns false and keeps the existing rectangle.
		if (ignoreRect.ContainsKey(key)) return false;

		ignoreRect.Add(key , uiRect);
		return true;
	}
	/// <summary>
	///設定不吃event的遊戲物體區域
	/// </summary>
	public bool AddIgnoreUIRect(string key,Rect uiRect)
	{
		// Writes into the same table as AddIgnoreRect, so the two methods share one key space.
		if (ignoreRect.ContainsKey(key)) return false;
		
		ignoreRect.Add(key, uiRect);
		return true;
	}
	
	public bool DelIgnoreRect(string key)
	{
		return ignoreRect.Remove(key);
	}
	public void DelIgnoreRect()
	{
		ignoreRect.Clear();
	}

	public void SetEnable(bool enable)
	{
		// Disabling only stops new input. The next Update still flags every tracked record and
		// recycles it in that same call.
		this.enable = enable;
	}
	
	public bool GetEnable()
	{
		return enable;
	}
}
