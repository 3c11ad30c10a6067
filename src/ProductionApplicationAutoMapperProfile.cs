/*
 * Registers AutoMapper maps between production entities and their DTOs, declared once in the
 * profile constructor. Entity-to-DTO maps ignore display members such as project, user, pedestal
 * and storage names, so those stay unset unless filled after mapping. Some maps also unpack the
 * entity's extra-property bag or comma-separated strings into typed DTO members. The create and
 * update DTO-to-entity maps use MemberList.None, so entity members with no source are not reported
 * by configuration validation. Some of these maps also stamp fixed defaults or the server clock.
 */
using System;
using System.Linq;
using AutoMapper;
using Volo.Abp.AutoMapper;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.PouringOrders;
using Zalvotia.Ics.Production.PouringOrders.Dtos;
using Zalvotia.Ics.Production.Infos;
using Zalvotia.Ics.Production.Infos.Dtos;
using Zalvotia.Ics.Production.Enums;
using Volo.Abp.Data;
using Zalvotia.Ics.Production.Inspections;
using Zalvotia.Ics.Production.Inspections.Dtos;
using Zalvotia.Ics.Production.Plans;
using Zalvotia.Ics.Production.Plans.Dtos;
using Zalvotia.Ics.Production.Orders;
using Zalvotia.Ics.Production.Orders.Dtos;
using Zalvotia.Ics.Production.Rebounds.Dtos;
using Zalvotia.Ics.Production.Rebounds;
using Zalvotia.Ics.Production.SteelBars;
using Zalvotia.Ics.Production.SteelBars.Dtos;

namespace Zalvotia.Ics.Production;

public class ProductionApplicationAutoMapperProfile : Profile
{
    /// <summary>
    /// In the component-to-DTO map below, steam-curing values are read from the entity's extra
    /// properties, falling back to 0.0f and 0 when absent. IsStretch and IsGrouting are true
    /// whenever the StretchId or GroutingId key is present in that bag.
    /// </summary>
    public ProductionApplicationAutoMapperProfile()
    {
        //生产任务构件
        CreateMap<ProductionComponent, ProductionComponentDto>()
            .ForMember(_ => _.ProjectName, ops => ops.Ignore())
            .ForMember(_ => _.UnitProjectName, ops => ops.Ignore())
            .ForMember(_ => _.PartProjectName, ops => ops.Ignore())
            .ForMember(_ => _.PedestalName, ops => ops.Ignore())
            .ForMember(_ => _.PlanPedestalName, ops => ops.Ignore())
            .ForMember(_ => _.BindingUserName, ops => ops.Ignore())
            .ForMember(_ => _.BindingEndUserName, ops => ops.Ignore())
            .ForMember(_ => _.FrameworkUserName, ops => ops.Ignore())
            .ForMember(_ => _.FrameworkEndUserName, ops => ops.Ignore())
            .ForMember(_ => _.SprayCuringUserName, ops => ops.Ignore())
            .ForMember(_ => _.SprayCuringEndUserName, ops => ops.Ignore())
            .ForMember(_ => _.InStoragePedestalName, ops => ops.Ignore())
            .ForMember(_ => _.InStorageStorageName, ops => ops.Ignore())
            .ForMember(_ => _.PouringUserName, ops => ops.Ignore())
            .ForMember(_ => _.PouringEndUserName, ops => ops.Ignore())
            .ForMember(_ => _.SteamCuringClientId, ops => ops.MapFrom(s => s.GetProperty<Guid?>(nameof(ProductionComponentDto.SteamCuringClientId))))
            .ForMember(_ => _.SteamCuringHumidity, ops => ops.MapFrom(s => s.GetProperty(nameof(ProductionComponentDto.SteamCuringHumidity), 0.0f)))
            .ForMember(_ => _.SteamCuringTemperature, ops => ops.MapFrom(s => s.GetProperty(nameof(ProductionComponentDto.SteamCuringTemperature), 0.0f)))
            .ForMember(_ => _.SteamCuringTime, ops => ops.MapFrom(s => s.GetProperty(nameof(ProductionComponentDto.SteamCuringTime), 0)))
            .ForMember(_ => _.IsStretch, ops => ops.MapFrom(s => s.HasProperty(nameof(ProductionComponentDto.StretchId))))
            .ForMember(_ => _.StretchId, ops => ops.MapFrom(s => s.GetProperty<Guid?>(nameof(ProductionComponentDto.StretchId))))
            .ForMember(_ => _.StretchTime, ops => ops.MapFrom(s => s.GetProperty<DateTime?>(nameof(ProductionComponentDto.StretchTime))))
            .ForMember(_ => _.IsGrouting, ops => ops.MapFrom(s => s.HasProperty(nameof(ProductionComponentDto.GroutingId))))
            .ForMember(_ => _.GroutingId, ops => ops.MapFrom(s => s.GetProperty<Guid?>(nameof(ProductionComponentDto.GroutingId))))
            .ForMember(_ => _.GroutingTime, ops => ops.MapFrom(s => s.GetProperty<DateTime?>(nameof(ProductionComponentDto.GroutingTime))))
            ;
        // NoOrder joins BeamOrder with a four-digit sequence taken from the text after the last
        // '#' of No, or from all of No when it has no '#'. The parsed number plus 10000 loses its
        // first digit, giving zero padding: BeamOrder "B2", No "L1#7" gives 7+10000=10007, then
        // "0007", then "B2#0007". A non-numeric tail counts as 0 ("0000"), and a null No throws.
        CreateMap<CreateProductionComponentDto, ProductionComponent>(MemberList.None)
           .ForMember(_ => _.NoOrder, opts => opts.MapFrom((s, d) => s.BeamOrder + "#" + ((int.TryParse(s.No.Substring(s.No.LastIndexOf('#') + 1), out var order) ? order : 0) + 10000).ToString().Substring(1)))
           ;
        // When mapped onto an existing entity, members with no matching DTO member keep their
        // current values.
        CreateMap<UpdateProductionComponentDto, ProductionComponent>(MemberList.None);

        //生产任务浇筑
        CreateMap<ProductionPouringOrderRecord, ProductionPouringOrderRecordDto>()
            .ForMember(_ => _.ProjectName, ops => ops.Ignore())
            .ForMember(_ => _.ComponentNo, ops => ops.Ignore())
            .ForMember(_ => _.QualityUserName, ops => ops.Ignore())
            .ForMember(_ => _.SecurityUserName, ops => ops.Ignore())
            ;
        // A new pouring record always starts in Receiving state with an empty name, empty remarks
        // and a fresh extra-property dictionary, whatever the DTO carries.
        CreateMap<CreateProductionPouringOrderRecordDto, ProductionPouringOrderRecord>(MemberList.None)
            .ForMember(x => x.Name, ops => ops.MapFrom(s => string.Empty))
            .ForMember(x => x.State, ops => ops.MapFrom(s => ProductionPouringOrderCheckState.Receiving))
            .ForMember(x => x.QualityRemark, ops => ops.MapFrom(s => string.Empty))
            .ForMember(x => x.SecurityRemark, ops => ops.MapFrom(s => string.Empty))
            .ForMember(x => x.ExtraProperties, ops => ops.MapFrom(s => new ExtraPropertyDictionary()))
            ;
        // d is the entity being updated. An update whose State is Receiving resets QualityState to
        // Ready; any other state keeps the entity's current QualityState.
        CreateMap<UpdateProductionPouringOrderRecordDto, ProductionPouringOrderRecord>(MemberList.None)
             .ForMember(x => x.QualityState, opts => opts.MapFrom((s, d) => s.State == ProductionPouringOrderCheckState.Receiving ? ProductionPouringOrderCheckState.Ready : d.QualityState))
             ;
        //生产区域信息
        CreateMap<ProductionArea, ProductionAreaDto>()
            .ForMember(_ => _.AreaTypeName, opts => opts.Ignore())
            .ForMember(_ => _.AreaTypeCode, opts => opts.Ignore())
            .ForMember(_ => _.Color, opts => opts.Ignore())
            .ForMember(_ => _.ImgUrl, opts => opts.Ignore())
            ;
        // The area DTO's type name, code, colour and image are ignored in the map above, so
        // callers must fill them. This reverse map copies only same-named members.
        CreateMap<CreateUpdateProductionAreaDto, ProductionArea>(MemberList.None);
        //生产构件进度
        CreateMap<ProductionInspection, ProductionInspectionDto>()
            .ForMember(_ => _.ProjectName, ops => ops.Ignore())
            .ForMember(_ => _.ComponentNo, ops => ops.Ignore())
            ;
        // The inspection DTO's project name and component number are ignored above and are filled
        // outside this map.
        CreateMap<CreateUpdateProductionInspectionDto, ProductionInspection>(MemberList.None);
        //生产检查
        CreateMap<ProductionInspectionBinding, ProductionInspectionBindingDto>();
        // Create and update bindings use separate maps, so each DTO shape is mapped on its own.
        CreateMap<CreateProductionInspectionBindingDto, ProductionInspectionBinding>(MemberList.None);
        CreateMap<UpdateProductionInspectionBindingDto, ProductionInspectionBinding>(MemberList.None);

        // The id list is split dropping empty entries, so an empty list or a stray comma maps to no
        // id; the code list keeps them, and a null list throws before the split.
        CreateMap<ProductionLinePlan, ProductionLinePlanDto>()
            .ForMember(_ => _.PedestalName, opts => opts.Ignore())
            .ForMember(_ => _.ComponentIdArr, opts => opts.MapFrom((s, d) => s.ComponentIdArr.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(item => Guid.Parse(item)).ToArray()))
            .ForMember(_ => _.ComponentCodeArr, opts => opts.MapFrom((s, d) => s.ComponentCodeArr.Split(',', StringSplitOptions.None).ToArray()));
        // Entity-to-DTO for plans splits the stored comma lists, as noted above. These reverse
        // maps add no configuration of their own.
        CreateMap<CreateProductionLinePlanDto, ProductionLinePlan>(MemberList.None);
        CreateMap<UpdateProductionLinePlanDto, ProductionLinePlan>(MemberList.None);

        // Area types have no ignored or computed members, so both directions copy same-named
        // members only.
        CreateMap<ProductionAreaType, ProductionAreaTypeDto>();
        CreateMap<CreateUpdateProductionAreaTypeDto, ProductionAreaType>(MemberList.None);

        // MessageGroupName is not stored on the setting and is left for the caller to fill.
        CreateMap<ProductionProcessesSetting, ProductionProcessesSettingDto>()
            .ForMember(_ => _.MessageGroupName, opts => opts.Ignore())
            ;
        CreateMap<CreateProductionProcessesSettingDto, ProductionProcessesSetting>(MemberList.None);
        CreateMap<UpdateProductionProcessesSettingDto, ProductionProcessesSetting>(MemberList.None);

        // Check records are only mapped from entity to DTO in this profile.
        CreateMap<ProductionPouringOrderCheckRecord, ProductionPouringOrderCheckRecordDto>();
        // Project, part project and unit project names on order DTOs are ignored and must be
        // filled after mapping.
        CreateMap<ProductionOrder, ProductionOrderDto>()
            .ForMember(_ => _.ProjectName, opts => opts.Ignore())
            .ForMember(_ => _.PartProjectName, opts => opts.Ignore())
            .ForMember(_ => _.UnitProjectName, opts => opts.Ignore())
            ;
        CreateMap<CreateProductionOrderDto, ProductionOrder>(MemberList.None);
        CreateMap<UpdateProductionOrderDto, ProductionOrder>(MemberList.None);

        // The detail DTO takes BeamOrder, StraddleType, Remark and ExtraProperties from the linked
        // ComponentTypeInfo. When that link or a string on it is null, the DTO gets "" or a new
        // empty dictionary instead of null.
        CreateMap<ProductionOrderDetail, ProductionOrderDetailDto>()
            .ForMember(_ => _.BeamOrder, opts => opts.MapFrom((s, d) => s.ComponentTypeInfo?.BeamOrder ?? ""))
            .ForMember(_ => _.StraddleType, opts => opts.MapFrom((s, d) => s.ComponentTypeInfo?.StraddleType ?? ""))
            .ForMember(_ => _.Remark, opts => opts.MapFrom((s, d) => s.ComponentTypeInfo?.Remark ?? ""))
            .ForMember(_ => _.ExtraProperties, opts => opts.MapFrom((s, d) => s.ComponentTypeInfo?.ExtraProperties ?? new ExtraPropertyDictionary()))
            ;
        CreateMap<CreateProductionOrderDetailDto, ProductionOrderDetail>(MemberList.None);
        CreateMap<UpdateProductionOrderDetailDto, ProductionOrderDetail>(MemberList.None);


        // The component type DTO leaves its three project names ignored, like the order DTO.
        CreateMap<ProductionComponentTypeInfo, ProductionComponentTypeInfoDto>()
            .ForMember(_ => _.ProjectName, opts => opts.Ignore())
            .ForMember(_ => _.PartProjectName, opts => opts.Ignore())
            .ForMember(_ => _.UnitProjectName, opts => opts.Ignore())
            ;
        CreateMap<CreateProductionComponentTypeInfoDto, ProductionComponentTypeInfo>(MemberList.None);
        CreateMap<UpdateProductionComponentTypeInfoDto, ProductionComponentTypeInfo>(MemberList.None);

        CreateMap<ProductionReboundRecord, ProductionReboundRecordDto>();
        // ServerTime is taken from the server's local clock at mapping time, replacing any time
        // the client sent.
        CreateMap<CreateUpdateProductionReboundRecordDto, ProductionReboundRecord>(MemberList.None)
            .ForMember(_ => _.ServerTime, opts => opts.MapFrom(s => DateTime.Now))
            ;
        // Values is stored as one comma-joined string and split back into an array with empty
        // entries dropped: "1,,2" gives ["1","2"]. A null string throws.
        CreateMap<ProductionReboundRecordDetail, ProductionReboundRecordDetailDto>()
            .ForMember(_ => _.Values, opts => opts.MapFrom((s, d) => s.Values.Split(',', StringSplitOptions.RemoveEmptyEntries).ToArray()))
            ;
        // The detail's Values array is joined with commas, and a null or empty array stores "".
        // For example, ["1","2"] becomes "1,2", which the map above turns back into the same
        // array.
        CreateMap<CreateUpdateProductionReboundRecordDetailDto, ProductionReboundRecordDetail>(MemberList.None)
            .ForSourceMember(_ => _.Values, opts=>opts.DoNotValidate())
            .ForMember(_ => _.Values, opts => opts.MapFrom(s => s.Values == null || s.Values.Length == 0 ? "" : string.Join(',', s.Values)))
            ;
        // Rebound images map member to member in both directions with no computed fields.
        CreateMap<ProductionReboundRecordImage, ProductionReboundRecordImageDto>();
        CreateMap<CreateUpdateProductionReboundRecordImageDto, ProductionReboundRecordImage>(MemberList.None);

        // Steel-bar records map plainly to DTOs. Only the DTO-to-entity maps below stamp
        // ServerTime.
        CreateMap<ProductionSteelBarRecord, ProductionSteelBarRecordDto>();
        // As with rebound records, the record, detail and image maps each set ServerTime to
        // DateTime.Now, so every saved row carries the server's time.
        CreateMap<CreateUpdateProductionSteelBarRecordDto, ProductionSteelBarRecord>(MemberList.None)
            .ForMember(_ => _.ServerTime, opts => opts.MapFrom(s => DateTime.Now))
            ;
        // Detail entities map to DTOs unchanged, so the stamped ServerTime comes back as stored.
        CreateMap<ProductionSteelBarRecordDetail, ProductionSteelBarRecordDetailDto>();
        CreateMap<CreateUpdateProductionSteelBarRecordDetailDto, ProductionSteelBarRecordDetail>(MemberList.None)
            .ForMember(_ => _.ServerTime, opts => opts.MapFrom(s => DateTime.Now))
            ;
        CreateMap<ProductionSteelBarRecordImage, ProductionSteelBarRecordImageDto>();
        // Images get the same server timestamp on create or update as records and details.
        CreateMap<CreateUpdateProductionSteelBarRecordImageDto, ProductionSteelBarRecordImage>(MemberList.None)
            .ForMember(_ => _.ServerTime, opts => opts.MapFrom(s => DateTime.Now))
            ;
    }
}
