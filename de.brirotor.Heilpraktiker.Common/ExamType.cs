namespace de.brirotor.Heilpraktiker.Common;

/// <summary>
/// The question bank's exam types, each with a licence of its own.
/// </summary>
public enum ExamType
{
    Fair_HP_Heilpraktiker,
    Fair_HP_Praxis,
    Fair_HP_AnatomieUndArzneimittel,
    Fair_HP_Infektionskrankheiten,
    Fair_HP_UAW
}
