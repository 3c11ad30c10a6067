/*
 * Registers these contracts as an ABP module that depends on the domain module.
 */
using Volo.Abp.Application;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Production;

[DependsOn(
    typeof(ProductionDomainModule),
    typeof(AbpDddApplicationContractsModule)
)]
public class ProductionApplicationContractsModule : AbpModule
{
}
