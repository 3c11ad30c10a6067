/*
 * AutoMapper profile that maps production type entities to their DTO, copying Id, Code and Name by
 * name.
 */
using AutoMapper;
using Zalvotia.Ics.PrefabricationYard.Productions;
using Zalvotia.Ics.PrefabricationYard.Productions.Dtos;

namespace Zalvotia.Ics.PrefabricationYard;

public class PrefabricationYardApplicationAutoMapperProfile : Profile
{
    public PrefabricationYardApplicationAutoMapperProfile()
    {
        CreateMap<PrefabricationYardProductionType, PrefabricationYardProductionTypeDto>();
    }
}
