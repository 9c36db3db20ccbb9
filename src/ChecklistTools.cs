/// <summary>
/// Three parameterless delegate types; two return bool, the warning one returns nothing.
/// </summary>
public delegate bool ChecklistCondition();
public delegate void ChecklistWarningText();
public delegate bool FacilityRequiredChecker ();
