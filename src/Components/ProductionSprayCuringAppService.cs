/*
 * Records the start and end of spray curing on a production component and ties the component to a
 * steam curing client for that span. Start stamps the time and user. When a client id is supplied,
 * Start stores it as an extra property on the component and writes the component's id and No onto
 * the client. End requires curing to have started. If that extra property exists, End unlinks the
 * client and stores three more extra properties: average humidity and temperature from the
 * component's steam curing records, and the curing duration in seconds.
 */
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.SteamCuring.Clients;
using Zalvotia.Ics.SteamCuring.Enums;
using Zalvotia.Ics.SteamCuring.Records;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AutoMapper;
using Volo.Abp.Data;

namespace Zalvotia.Ics.Production.Components;

public class ProductionSprayCuringAppService : ProductionAppService, IProductionSprayCuringAppService
{
    private readonly IProductionComponentRepository _repository;
    private readonly ISteamCuringClientRepository _clientRepository;
    private readonly ISteamCuringRecordRepository _recordRepository;
    public ProductionSprayCuringAppService(
        IProductionComponentRepository repository,
        ISteamCuringClientRepository clientRepository,
        ISteamCuringRecordRepository recordRepository
        )
    {
        LocalizationResource = typeof(ProductionResource);
        _repository = repository;
        _clientRepository = clientRepository;
        _recordRepository = recordRepository;
    }
    //开始
    public virtual async Task StartAsync(ProductionSprayCuringStartInputDto input)
    {
        await CheckPolicyAsync("Production.SprayCurings.Start");
        var component = await _repository.GetAsync(input.Id);

        if(component.IsSprayCuringEnd)
        {
            throw new UserFriendlyException(L["CheckSprayCuringEnd"]);
        }
        component.IsSprayCuring = true;
        component.SprayCuringTime = input.Time;
        component.SprayCuringUserId = CurrentUser.Id;
        // Guid.Empty means no client was chosen, so the property is left unset and End later skips
        // the client and record steps.
        if (input.SteamCuringClientId != Guid.Empty)
        {
            component.SetProperty("SteamCuringClientId", input.SteamCuringClientId);
        }
        await _repository.UpdateAsync(component);

        if(input.SteamCuringClientId != Guid.Empty)
        {
            var client = await _clientRepository.GetAsync(input.SteamCuringClientId);
            // While the component is curing, the client shows the component's No as its
            // ComponentName.
            client.ComponentId = component.Id;
            client.ComponentName = component.No;
            await _clientRepository.UpdateAsync(client);
        }
    }
    //结束
    public virtual async Task EndAsync(ProductionSprayCuringEndInputDto input)
    {
        await CheckPolicyAsync("Production.SprayCurings.End");
        var component = await _repository.GetAsync(input.Id);

        if (!component.IsSprayCuring)
        {
            throw new UserFriendlyException(L["CheckNoSprayCuringStart"]);
        }
        component.IsSprayCuringEnd = true;
        component.SprayCuringEndTime = input.Time;
        component.SprayCuringEndUserId= CurrentUser.Id;
        // Only components started with a client carry this property; without it, End just stamps
        // the end fields.
        if(component.HasProperty("SteamCuringClientId"))
        {
            var id = component.GetProperty<Guid>("SteamCuringClientId");
            var client = await _clientRepository.GetAsync(id);
            client.ComponentId = null;
            client.ComponentName = null;
            await _clientRepository.UpdateAsync(client);

            //蒸养记录
            float humidity = 0;
            float temperature = 0;
            // Only records whose status is past Default count toward the averages.
            var recordQuery = (await _recordRepository.GetQueryableAsync()).Where(_ => _.ComponentId == component.Id && _.Status > SteamCuringRecordStatus.Default);
            // AverageAsync over an empty sequence throws, so the averages stay 0 when no matching
            // records exist.
            if (await _recordRepository.AsyncExecuter.AnyAsync(recordQuery))
            {
                humidity = await _recordRepository.AsyncExecuter.AverageAsync(recordQuery.Select(_ => _.Humidity));
                temperature = await _recordRepository.AsyncExecuter.AverageAsync(recordQuery.Select(_ => _.Temperature1));
            }
            component.SetProperty("SteamCuringHumidity", humidity);
            component.SetProperty("SteamCuringTemperature", temperature);
            // Duration is end minus start in seconds; for example, a start at 08:00 and an end at
            // 10:30 give 9000.
            component.SetProperty("SteamCuringTime", (component.SprayCuringEndTime.Value - component.SprayCuringTime.Value).TotalSeconds);
        }
        await _repository.UpdateAsync(component);
    }
}
