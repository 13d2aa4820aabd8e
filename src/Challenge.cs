/*
 * Popup that inserts the remote-config unlock threshold into its localized description; on Awake
 * it registers itself and resets gravity to 9.8 downward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Challenge : PopupUI {
	public Text desc;

	private void Awake() {
		Challenge.instance = this;
		Physics.gravity = new Vector3(0f, -9.8f, 0f);
	}

	private void Start() {
		this.desc.text = LocalizationManager.instance.GetLocalizedValue("NEW_CHALLENGE_DESC").Replace("{0}", RemoteCfg.GetInt(RemoteCfg.Key.Unlock_NewChallenge).ToString());
	}

	public static Challenge instance;
}
