/// <summary>
/// Enumerates three predator kinds, valued Cow 0, Horse 1 and Lawnmower 2.
/// </summary>
public enum PredatorType
{
    Cow,
    Horse,
    Lawnmower
}
