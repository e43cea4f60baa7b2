/*
 * Forwards a payload's checkCompletions table to CompletionHelper when present; handle always
 * returns true.
 */
using UnityEngine;
using System.Collections;

public class PayloadHandler
{
    public PayloadHandler()
    {
    }

    public static bool handle(Hashtable payload)
    {
		if( payload.Contains("checkCompletions") ) {
			CompletionHelper.OnNetworkCallback_CheckCompletions((Hashtable)payload["checkCompletions"]);
		}

        return true;
    }
}
