/*
 * EF Core context that maps the Production entities alongside entities from project management,
 * prefabrication yard, steam curing, message center and identity modules, so that queries can join
 * across them in one model. OnModelCreating adds the relations that the navigation properties
 * need. These link an order detail to its component type, and rebound and steel-bar records to
 * their component, readings and photos. After that it hands over to the ABP base configuration.
 */
using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;
using Zalvotia.Ics.MessageCenter.Users;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.PrefabricationYard.Productions;
using Zalvotia.Ics.PrefabricationYard.Storages;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Infos;
using Zalvotia.Ics.Production.Inspections;
using Zalvotia.Ics.Production.Orders;
using Zalvotia.Ics.Production.Plans;
using Zalvotia.Ics.Production.PouringOrders;
using Zalvotia.Ics.Production.Rebounds;
using Zalvotia.Ics.Production.SteelBars;
using Zalvotia.Ics.ProjectManagement.Projects;
using Zalvotia.Ics.SteamCuring.Clients;
using Zalvotia.Ics.SteamCuring.Records;

namespace Zalvotia.Ics.Production.EntityFrameworkCore;

/// <summary>
/// One database for the Production module and the records of the neighbouring modules it reads.
/// </summary>
public class ProductionDbContext(DbContextOptions<ProductionDbContext> options) : AbpDbContext<ProductionDbContext>(options)
{
    /// <summary>
    /// Tables owned by the Production module, including every entity type declared in its domain
    /// files.
    /// </summary>
    public DbSet<ProductionComponent> Components { get; set; }
    public DbSet<ProductionComponentTypeInfo> ComponentTypeInfos { get; set; }
    public DbSet<ProductionOrder> Orders { get; set; }
    public DbSet<ProductionOrderDetail> OrderDetails { get; set; }
    public DbSet<ProductionLinePlan> LinePlans { get; set; }
    public DbSet<ProductionArea> Areas { get; set; }
    public DbSet<ProductionAreaType> AreaTypes { get; set; }
    public DbSet<ProductionProcessesSetting> ProcessesSettings { get; set; }
    public DbSet<ProductionInspection> Inspections { get; set; }
    public DbSet<ProductionInspectionBinding> InspectionBindings { get; set; }
    public DbSet<ProductionPouringOrderRecord> PouringOrderRecords { get; set; }
    public DbSet<ProductionPouringOrderCheckRecord> PouringOrderCheckRecords { get; set; }
    public DbSet<ProductionReboundRecord> ReboundRecords { get; set; }
    public DbSet<ProductionReboundRecordDetail> ReboundRecordDetails { get; set; }
    public DbSet<ProductionReboundRecordImage> ReboundRecordImages { get; set; }
    public DbSet<ProductionSteelBarRecord> SteelBarRecords { get; set; }
    public DbSet<ProductionSteelBarRecordDetail> SteelBarRecordDetails { get; set; }
    public DbSet<ProductionSteelBarRecordImage> SteelBarRecordImages { get; set; }

    /// <summary>
    /// Entity sets of other modules. They are exposed here so Production queries can read and join
    /// them without another context.
    /// </summary>
    public DbSet<ProjectInfo> ProjectInfos { get; set; }
    public DbSet<UnitProject> UnitProjects { get; set; }
    public DbSet<PartProject> PartProjects { get; set; }
    public DbSet<PrefabricationYardPedestal> Pedestals { get; set; }
    public DbSet<PrefabricationYardPedestalGroup> PedestalGroups { get; set; }
    public DbSet<PrefabricationYardPedestalArea> PedestalAreas { get; set; }
    public DbSet<PrefabricationYardProductionType> ProductionTypes { get; set; }
    public DbSet<PrefabricationYardStorage> Storages { get; set; }
    public DbSet<SteamCuringClient> SteamCuringClients { get; set; }
    public DbSet<SteamCuringRecord> SteamCuringRecords { get; set; }
    public DbSet<MessageCenterGroup> MessageCenterGroups { get; set; }
    public DbSet<IdentityUser> Users { get; set; }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // The ComponentTypeInfo navigation uses TypeInfoId as its key. WithMany() has no argument
        // because the type info keeps no collection of its details.
        builder.Entity<ProductionOrderDetail>()
            .HasOne(x => x.ComponentTypeInfo).WithMany().HasForeignKey(x => x.TypeInfoId);

        builder.Entity<ProductionReboundRecord>(b =>
        {
            // The Component navigation is loaded through ComponentId, and the component has no
            // list of its rebound records.
            b.HasOne(x => x.Component).WithMany().HasForeignKey(x => x.ComponentId);
            // Details and images are children keyed by their RecordId. WithOne() has no argument
            // because the children have no navigation back to the record.
            b.HasMany(x => x.Details).WithOne().HasForeignKey(x => x.RecordId);
            b.HasMany(x => x.Images).WithOne().HasForeignKey(x => x.RecordId);
        });
        builder.Entity<ProductionSteelBarRecord>(b =>
        {
            // Steel-bar records get the same three relations as rebound records: component by
            // ComponentId, details and images by RecordId.
            b.HasOne(x => x.Component).WithMany().HasForeignKey(x => x.ComponentId);
            b.HasMany(x => x.Details).WithOne().HasForeignKey(x => x.RecordId);
            b.HasMany(x => x.Images).WithOne().HasForeignKey(x => x.RecordId);
        });

        // Runs after the custom mappings. It applies ABP's conventions, such as tenant and
        // soft-delete query filters, to the entities that implement the matching interfaces.
        base.OnModelCreating(builder);
    }
}
