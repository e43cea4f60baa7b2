/*
 * Counts the sent packets still waiting for a response and the network notices on screen, and runs
 * time-out handling when a response is overdue. Subclasses call PostSendPacket after sending and
 * PostReceivePacket when a response arrives. Each call to Update then compares the time since the
 * last send or receive against the limit. The class is not a MonoBehaviour, so whatever owns it
 * must call Update itself. On a time-out it calls OnPacketTimeOut, clears the notices, resets the
 * wait count, and then runs and discards the registered time-out delegates.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BaseNetworkInterface
{
	public const float MAX_WAITTING_TIME_FOR_RESPONSE = 30.0f;

	public DelegatePacketTimeOut OnPacketTimeOut = () => { };

	public bool mbShowDebug = false;
	
	protected List<DelegateTimeOut> mTimeOutDelegates = new List<DelegateTimeOut>();
	
	// 웨이팅 타임...
	protected float mLastSendTime = 0.0f;
	protected int mNumberOfWaitting = 0;
	protected int mNumberOfNoticePopup = 0;


	#region MonoBehaviour
	public virtual void Update()
	{		
		// 타임아웃 검사
		CheckPacketTimeOut();		
	}
	
	public void PrintDebug()
	{
		if (mNumberOfWaitting != 0 || mNumberOfNoticePopup != 0)
		{
			Debug.Log(string.Format("{0}: NumberOfWaitting ={1}, NumberOfNoticePopup={2}, DelegateTimeOutCount={3}", Time.realtimeSinceStartup, mNumberOfWaitting, mNumberOfNoticePopup, mTimeOutDelegates.Count));
		}
	}
	#endregion

	#region TimeOut

	private void CheckPacketTimeOut()
	{
		// The check applies only while at least one response is outstanding. With one wait pending
		// and the last activity at 10s, it fires on the first Update after 40s.
		if (mNumberOfWaitting > 0 && (Time.realtimeSinceStartup - mLastSendTime) > MAX_WAITTING_TIME_FOR_RESPONSE)
		{
			// delegate
			OnPacketTimeOut();

			// Network Notice 삭제
			ClearNetworkNotice();
			
			// Waitting Count 초기화.
			mNumberOfWaitting = 0;
			
			// 타임아웃 델리게이트
			CallTimeOutDelegates();
		}
	}
	
	/// <summary>
	/// The delegates are one-shot: once run, the list is emptied, so a caller must register again
	/// to hear about the next time-out.
	/// </summary>
	private void CallTimeOutDelegates()
	{
		foreach( var func in mTimeOutDelegates ) 
		{
			func();
		}
		mTimeOutDelegates.Clear();
	}
	
	public void AddTimeOutDelegate(DelegateTimeOut func)
	{
		// A delegate that is already registered is ignored, so it runs at most once per time-out.
		if(mTimeOutDelegates.IndexOf(func) == -1)
		{
			mTimeOutDelegates.Add(func);
		}
	}
	public void RemoveTimeOutDelegate(DelegateTimeOut func)
	{
		mTimeOutDelegates.Remove(func);
	}

	#endregion
	
	#region Internal_Functions

	// 내부용 Waitting By 패킷.
	protected void PostSendPacket(bool bWaitForRespond)
	{
		if (bWaitForRespond)
		{
			mNumberOfWaitting++;
			mLastSendTime = Time.realtimeSinceStartup;
		}
	}
	
	/// <summary>
	/// Restarts the time-out window without lowering the wait count.
	/// </summary>
	protected void PostReceivePacket_ResetTimeOut()
	{
		mLastSendTime = Time.realtimeSinceStartup;
	}
	
	// 내부용 Waitting By 패킷.
	protected void PostReceivePacket()
	{
		// The count stops at zero, so a receive with no matching send cannot make it negative.
		mNumberOfWaitting--;
		if (mNumberOfWaitting < 0)
		{
			mNumberOfWaitting = 0;
		}
		mLastSendTime = Time.realtimeSinceStartup;
	}
	#endregion
	
	
	// 서버 Waitting Bar
	public void PushNetworkNotice(string strKey)
	{
		mNumberOfNoticePopup++;
	}
	
	public void PopNetworkNotice()
	{
		mNumberOfNoticePopup--;
		if (mNumberOfNoticePopup < 0)
		{
			mNumberOfNoticePopup = 0;
		}
	}

	public virtual void ClearNetworkNotice()
	{
		mNumberOfNoticePopup = 0;
	}

	protected void NetLog(string strMessage)
	{
	}
	
	protected void NetLogError(string strMessage)
	{
	}

	public delegate void DelegatePacketTimeOut();
	public delegate void DelegateTimeOut();
}
