// Plain stand-in for Prime31's Android in-app billing event manager (IABAndroidManager): the static events that the
// store's answers arrive through. There is no store here: every purchase is answered "cancelled" on a later frame,
// never bought. The answers wait on a hidden object that the player loop updates (EngineLoop.Reset drops it with
// its pending answers). Only a test's own call to RaisePurchaseSucceededForTests raises purchaseSucceededEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IABAndroidManager : MonoBehaviour
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string> purchaseCancelledEvent;
	public static event Action<string> purchaseRefundedEvent;
	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;
	public static event Action<string, string> purchaseSignatureVerifiedEvent;

	static IABAndroidManager answerer;
	readonly List<int> answerFrames = new List<int>();
	readonly List<Action> answers = new List<Action>();

	// For tests only (no game path, key, date or setting calls it): the store reports productId as bought, at once.
	public static void RaisePurchaseSucceededForTests(string productId)
	{
		foreach (Delegate d in Live(purchaseSucceededEvent))
			((Action<string>)d)(productId);
	}

	internal static void AnswerBillingSupported()
	{
		AnswerLater(delegate
		{
			foreach (Delegate d in Live(billingSupportedEvent))
				((Action<bool>)d)(true);
		});
	}

	internal static void AnswerPurchaseCancelled(string productId)
	{
		AnswerLater(delegate
		{
			foreach (Delegate d in Live(purchaseCancelledEvent))
				((Action<string>)d)("cancelled: no store here (" + productId + ")");
		});
	}

	internal static void AnswerNothingToRestore()
	{
		AnswerLater(delegate
		{
			foreach (Delegate d in Live(transactionsRestoredEvent))
				((Action)d)();
		});
	}

	static void AnswerLater(Action answer)
	{
		if (answerer == null)
		{
			GameObject go = new GameObject("IABAndroidManager");
			DontDestroyOnLoad(go);
			answerer = go.AddComponent<IABAndroidManager>();
		}
		answerer.answerFrames.Add(Time.frameCount);
		answerer.answers.Add(answer);
	}

	// answers given on an earlier frame arrive now
	void Update()
	{
		int i = 0;
		while (i < answers.Count)
		{
			if (answerFrames[i] < Time.frameCount)
			{
				Action answer = answers[i];
				answers.RemoveAt(i);
				answerFrames.RemoveAt(i);
				answer();
			}
			else
			{
				i++;
			}
		}
	}

	// handlers of objects destroyed since they subscribed (an earlier boot) are dropped, not called
	static List<Delegate> Live(Delegate ev)
	{
		List<Delegate> live = new List<Delegate>();
		if (ev == null)
			return live;
		foreach (Delegate d in ev.GetInvocationList())
		{
			if (d.Target is UnityEngine.Object && (UnityEngine.Object)d.Target == null)
				Unsubscribe(d);
			else
				live.Add(d);
		}
		return live;
	}

	static void Unsubscribe(Delegate d)
	{
		billingSupportedEvent -= d as Action<bool>;
		purchaseSucceededEvent -= d as Action<string>;
		purchaseFailedEvent -= d as Action<string>;
		purchaseCancelledEvent -= d as Action<string>;
		purchaseRefundedEvent -= d as Action<string>;
		transactionsRestoredEvent -= d as Action;
		transactionRestoreFailedEvent -= d as Action<string>;
		purchaseSignatureVerifiedEvent -= d as Action<string, string>;
	}
}
