/*
 * One detail of an uploaded steel bar record; it holds only its direction.
 */
namespace Zalvotia.Ics.Production.SteelBars.Dtos;

public class CreateUpdateProductionSteelBarRecordDetailDto
{
    public int Direction { get; set; }
}
