/// <summary>
/// Values are implicit, so ERROR is -1 and ADD_MAP is 0; inserting or reordering members renumbers
/// every later action and changes what any stored integer refers to.
/// </summary>
public enum ActionType
{
	ERROR = -1,
	ADD_MAP,  // ARG1: map file path, as in: Resources/Data/Maps/gate_of_spheres/mogion.webp
	ADD_ITEM,  // ARG1: item file path; as in: Resources/Data/Items/reaching_absorbent_element.webp
	ADD_INGREDIENT,  // ARG1: ingredient file path; as in: Resources/Data/Ingredients/saturn.webp
	SHOW_HIDDEN_PARAGRAPH,  // ARG1: paragraph ID as found in the JSON file representing the game
	HIDE_PARAGRAPH, // ARG1: paragraph ID as found in the JSON file representing the game
	SHOW_LOCATIONS, // ARG1: locations text as in "28.35/-81"; ARG2: map name
	ADD_NOTE,  // ARG1: note text
	MOVE_TO_LOCATION, // ARG1: location text (example "28/-81"), ARG2: map name
	REVEAL_LOCATION, // ARG1: location text (example "28/-81"), ARG2: map name
	CHANGE_MAP_LOCATION, // ARGS: ARG1: old location text  (example "28/-81"), ARG2: new latitude, ARG3: new longitude,
	REMOVE_MAP_LOCATION,  // ARG1: location text  (example "28/-81"), ARG2: map name
	SHOW_VISION_PARAGRAPH,  // ARG1: path to paragraph file
	EXECUTE_DELAYED_ACTIONS,  // in order, executes all actions that have been delayed up until this point
	REPLACE_ITEM,  // ARG1: current item path; ARG2: modified item path
	ADD_OCCULT_POWER,  // ARG1: occult power file path; as in: Resources/Data/OccultPowers/siddharta.webp
	SHOW_HIDDEN_PARAGRAPH_IF,  // ARG1 condition=ARG2...ARGn paragraph ID as found in the JSON file representing the game
	HIDE_PARAGRAPH_IF, // Same as SHOW_HIDDEN_PARAGRAPH_IF but hiddes rather than shows.
	ADD_SPIRIT,  // ARG1: spirit file path; as in: Resources/Data/Spirits/julius_caesar.webp
	REMOVE_MAP_LOCATION_IF,  // ARGS: ARG1: condition  ARG3: location text  (example "28/-81"), ARG4: map name
	ADD_POWER,  // ARG1: power file path, as in: Resources/Data/Powers/maps/zebethan.webp
	/// <summary>
	/// END_GAME takes no arguments.
	/// </summary>
	END_GAME,
}
