namespace Zalvotia.Ics.Production.Enums;

/// <summary>
/// The kind of an inspection, also the inspection step a component has reached.
/// </summary>
public enum ProductionInspectionType
{
    Binding = 0,
    FrameWork = 1,
    CleanRM = 2,
    PartRM = 3,
    RMQM = 4,
    EndInspection = 5,
    Painting = 6
}
