/*
 * Describes an achievement by goal, scope, minimum amount and required modifiers, and tests
 * recorded stats against it. TrackedKill stores a kill's modifiers in ascending order.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AchievementDefinition {
	public E_ACH_GOAL goal;
	public E_ACH_MOD[] modifiers;
	public E_ACH_SCOPE scope;
	public float amount;

	public AchievementDefinition() { }

	/// <summary>
	/// A stat passes only if scope and goal match, its amount is at least ours, and it holds every
	/// one of our modifiers. Extra modifiers on the stat don't matter.
	/// </summary>
	public bool SatisfiedBy(AchievementDefinition stat) {
		if (stat.scope != scope) return false;

		if (stat.goal != goal) return false;

		if (stat.amount < amount) return false;

		foreach(E_ACH_MOD aMod in modifiers) {
			bool modHit = false;
			foreach(E_ACH_MOD sMod in stat.modifiers) {
				if (aMod == sMod) {
					modHit = true;
					break;
				}
			}
			if (!modHit) return false;
		}

		return true;
	}

	public override string ToString() {
		string str = string.Format("{0} {1}", amount, goal);
		foreach(E_ACH_MOD mod in modifiers) str = string.Format("{0} {1}", str, mod);
		str = string.Format("{0} {1}", str, scope);

		return str;
	}
}

public class TrackedKill {

	public E_ACH_MOD[] modifiers;

	public TrackedKill(params E_ACH_MOD[] mods) {
		sort.Clear();
		sort.AddRange(mods);
		sort.Sort((a, b) => a.CompareTo(b));
		modifiers = sort.ToArray();
	}
	private static List<E_ACH_MOD> sort = new List<E_ACH_MOD>();
}
