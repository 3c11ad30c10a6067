/*
 * An ABP CRUD application service for production component type records, with separate permission
 * names for reading, creating, updating and deleting. List queries narrow the base query by
 * whichever optional filters the input carries. Each returned DTO then gets the names of its
 * project, part project and unit project, looked up through three extra repositories.
 * GetAllListAsync reuses the list-permission check and the same name-filling path to return every
 * record of one part project, sorted by BeamOrder.
 */
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.ProjectManagement.Projects;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using System.Collections.Generic;

namespace Zalvotia.Ics.Production.Components
{
    public class ProductionComponentTypeInfoAppService : CrudAppService<ProductionComponentTypeInfo, ProductionComponentTypeInfoDto, Guid, ProductionComponentTypeInfoGetListInput, CreateProductionComponentTypeInfoDto, UpdateProductionComponentTypeInfoDto>,
        IProductionComponentTypeInfoAppService
    {
        private readonly IProductionComponentTypeInfoRepository _repository;
        private readonly IProjectInfoRepository _projectRepository;
        private readonly IPartProjectRepository _partProjectRepository;
        private readonly IUnitProjectRepository _unitProjectRepository;


        /// <summary>
        /// Single reads and lists share one permission, while create, update and delete each
        /// require their own more specific permission.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "Production.ProductionComponentTypeInfo";
        protected override string GetListPolicyName { get; set; } = "Production.ProductionComponentTypeInfo";
        protected override string CreatePolicyName { get; set; } = "Production.ProductionComponentTypeInfo.Create";
        protected override string UpdatePolicyName { get; set; } = "Production.ProductionComponentTypeInfo.Update";
        protected override string DeletePolicyName { get; set; } = "Production.ProductionComponentTypeInfo.Delete";

        public ProductionComponentTypeInfoAppService(IProductionComponentTypeInfoRepository repository,
            IProjectInfoRepository projectRepository, IPartProjectRepository partProjectRepository, IUnitProjectRepository unitProjectRepository) : base(repository)
        {
            _repository = repository;
            _projectRepository = projectRepository;
            _partProjectRepository = partProjectRepository;
            _unitProjectRepository = unitProjectRepository;
        }


        protected override async Task<IQueryable<ProductionComponentTypeInfo>> CreateFilteredQueryAsync(ProductionComponentTypeInfoGetListInput input)
        {
            // Each WhereIf adds its predicate only when that filter is set, and the added
            // conditions combine with AND. For example, an input with only ProjectId set yields
            // one equality condition, and an input with no filters leaves the base query
            // unchanged.
            return (await base.CreateFilteredQueryAsync(input))
                .WhereIf(input.ProjectId.HasValue, x => x.ProjectId == input.ProjectId)
                .WhereIf(input.UnitProjectId.HasValue, x => x.UnitProjectId == input.UnitProjectId)
                .WhereIf(input.PartProjectId.HasValue, x => x.PartProjectId == input.PartProjectId)
                .WhereIf(input.BeamOrder != null, x => x.BeamOrder == input.BeamOrder)
                .WhereIf(input.StraddleType != null, x => x.StraddleType == input.StraddleType);
        }


        protected override async Task<List<ProductionComponentTypeInfoDto>> MapToGetListOutputDtosAsync(List<ProductionComponentTypeInfo> entities)
        {
            var dtos = ObjectMapper.Map<List<ProductionComponentTypeInfo>, List<ProductionComponentTypeInfoDto>>(entities);

            // All projects, part projects and unit projects are loaded once per call and then
            // matched in memory. The cost therefore grows with the size of those whole tables, not
            // with the number of DTOs on the page.
            var projects = await _projectRepository.GetListAsync();
            var partProjects = await _partProjectRepository.GetListAsync();
            var unitProjects = await _unitProjectRepository.GetListAsync();


            foreach (var dto in dtos)
            {

                // When no record matches the id, the DTO's name is left unset instead of raising
                // an error; the same holds for the part and unit lookups below.
                var project = projects.FirstOrDefault(c => c.Id == dto.ProjectId);
                if (project != null)
                {
                    dto.ProjectName = project.Name;
                }



                var partProject = partProjects.FirstOrDefault(c => c.Id == dto.PartProjectId);
                if (partProject != null)
                {
                    dto.PartProjectName = partProject.Name;
                }


                var unitProject = unitProjects.FirstOrDefault(c => c.Id == dto.UnitProjectId);
                if (unitProject != null)
                {
                    dto.UnitProjectName = unitProject.Name;
                }

            }

            return dtos;
        }

        protected override async Task<ProductionComponentTypeInfoDto> MapToGetOutputDtoAsync(ProductionComponentTypeInfo entity)
        {
            var dto = ObjectMapper.Map<ProductionComponentTypeInfo, ProductionComponentTypeInfoDto>(entity);

            // Unlike the list path, each related record is fetched by its id with its own query.
            // ABP's GetAsync raises an entity-not-found error when the id has no record.
            var project = await  this._projectRepository.GetAsync(entity.ProjectId);
            if (project != null)
            {
                dto.ProjectName = project.Name;
            }


            var partProject = await this._partProjectRepository.GetAsync(entity.PartProjectId);
            if (partProject != null)
            {
                dto.PartProjectName = partProject.Name;
            }


            var unitProject = await this._unitProjectRepository.GetAsync(entity.UnitProjectId);
            if (unitProject != null)
            {
                dto.UnitProjectName = unitProject.Name;
            }

            return dto;
        }

        public async Task<ListResultDto<ProductionComponentTypeInfoDto>> GetAllListAsync(Guid partProjectId)
        {
            // This method is not inherited from the base class, so it has to run the
            // list-permission check itself before reading any data.
            await CheckGetListPolicyAsync();

            // The part project filter runs in the repository, and the BeamOrder sort runs in
            // memory afterwards. There is no paging, so every matching record is returned.
            var entities = (await _repository.GetListAsync(_ => _.PartProjectId == partProjectId)).OrderBy(c => c.BeamOrder).ToList();
            // The results go through the same name-filling step as paged lists, so they carry the
            // same project, part project and unit project names.
            return new ListResultDto<ProductionComponentTypeInfoDto>(await MapToGetListOutputDtosAsync(entities));
        }

    }
}
