/*
 * Special element kinds, numbered from FILLER at 0, with UNDEFINED set to -1.
 */
using UnityEngine.U2D;

public enum SpecialElementType {
	UNDEFINED=-1,
	FILLER,
	PLANETS_TABLE,
	BLENDS,
	CLOCK,
	INSCRIPTION,
	CIRCLE,
	TABLE,
	MAP,
	ILLUSTRATION,
	EVOCATION_PLANET,
	EVOCATION_TOWER,
	EVOCATION_NAME,
	EVOCATION_SEAL
	
}
