/*
 * Empty marker type that names the Production localization resource.
 */
using Volo.Abp.Localization;

namespace Zalvotia.Ics.Production.Localization;

[LocalizationResourceName("Production")]
public class ProductionResource
{
}
