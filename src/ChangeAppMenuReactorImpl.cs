/*
 * On fire, passes the configured state name to UIManager.ChangeMenuState, and rejects null or
 * empty names with an error.
 */
using UnityEngine;
using UI;

public abstract class ChangeAppMenuReactorImpl: FireReactorBase {
	public string state;

	public override void Fire() {
		if (string.IsNullOrEmpty(state)) {
			Debug.LogError("Null state in ChangeAppMenuReactor");
			return;
		}

		UIManager.ChangeMenuState(state);
	}
}
