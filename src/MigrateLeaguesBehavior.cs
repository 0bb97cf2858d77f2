/*
 * Declares an empty state machine behaviour that overrides no callbacks.
 */
using UnityEngine;

public class MigrateLeaguesBehavior : StateMachineBehaviour {

}
