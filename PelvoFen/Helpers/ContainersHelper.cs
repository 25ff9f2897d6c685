/*
 * Wraps the container, recipe, raw-material and inventory calls of the server API for the app's
 * pages. Each async method builds one request object, sends it through ApiClient.Dispatch and
 * returns the response Content. When the dispatch throws, the method shows the exception text in
 * an alert on App.Current.MainPage and returns null, so callers must check for null. Only
 * UpdateContainer also checks the HTTP status code. CreateNewContainer is the one local method: by
 * default it builds a blank container with parentId 0, which is the value GetContainers keeps when
 * listing top-level containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using AutoMapper;
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    public class ContainersHelper
    {
        /// <summary>
        /// Fetches every container and keeps only those whose parentId is 0. For example,
        /// containers with parentId 0, 0 and 5 give a list of two. A null Content or container list
        /// throws inside the try, so it ends in the alert and a null result.
        /// </summary>
        public async Task<List<Container>> GetContainers()
        {
            var req = new GetContainersRequest();

            try
            {
                var resp = await ApiClient.Dispatch<Containers>(req);

                //filter by only parent containers
                return resp.Content.containers.Where(x => x.parentId == 0).ToList();
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error", e.ToString(), "Ok");
                return null;
            }
        }
        
        /// <summary>
        /// An id of 0 returns an empty Container at once without contacting the server, so callers
        /// can treat 0 as a new, unsaved container.
        /// </summary>
        public async Task<Container> GetContainer(int containerId)
        {
            if (containerId == 0)
                return new Container();

            var req = new GetContainerRequest{ Id = containerId};

            try
            {
                var resp = await ApiClient.Dispatch<Container>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error", e.ToString(), "Ok");
                return null;
            }
            
        }


        /// <summary>
        /// Sends parentId as the request's id and returns the list of Container objects the server
        /// sends back for it.
        /// </summary>
        public async Task<List<Container>> GetRecipes(int parentId)
        {
            var req = new GetRecipesRequest { id = parentId };

            try
            {
                var resp = await ApiClient.Dispatch<List<Container>>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error", e.ToString(), "Ok");
                return null;
            }

        }

        

        /// <summary>
        /// Builds the create request in two steps. AutoMapper copies the container's same-named
        /// members onto a new CreateContainerRequest, replacing the instance made first. Then Boms
        /// is rebuilt from container.bom. The mapper configuration is created anew on every call.
        /// The BOM loop runs before the try, so a null bom list or a null bomTypeId throws to the
        /// caller instead of showing the alert.
        /// </summary>
        public async Task<CreateContainerResponse> AddContainer(Container container)
        {
            var req = new CreateContainerRequest();

            MapperConfiguration config = new MapperConfiguration(cfg => {
                cfg.CreateMap<Container, CreateContainerRequest>();
            });

            IMapper iMapper = config.CreateMapper();
            req = iMapper.Map<CreateContainerRequest>(container);

            // Whatever the mapper left in Boms is replaced by this fresh list before the BOM lines
            // are added.
            req.Boms = new List<CreateContainerRequest.CreateContainerBomModel>(); 
            foreach (var bom in container.bom)
            {
                // Each BOM line maps bomTypeId onto the request's InventoryBomType enum, carries
                // the used length and width in inches and the raw material id, and converts the
                // quantity to double.
                req.Boms.Add(new CreateContainerRequest.CreateContainerBomModel
                {
                    BomTypeId = (CreateContainerRequest.InventoryBomType)bom.bomTypeId.Value,
                    Length = bom.inchesUsedLength, 
                    Width = bom.inchesUsedWidth, 
                    MaterialId = bom.rawMaterialId, 
                    Quantity = (double)bom.quantity
                });
            }

            try
            {
                var resp = await ApiClient.Dispatch<CreateContainerResponse>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error", e.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Posts the BOM lines of the container's SelectedRecipe against the container's id, with
        /// the same field mapping as AddContainer. The loop runs outside the try, so a null
        /// SelectedRecipe, BOMDetails or bomTypeId throws to the caller.
        /// </summary>
        public async Task<CreateRecipeResponse> CreateRecipe(Container container)
        {
            var req = new CreateRecipeRequest { InventoryId = container.id };

            req.Boms = new List<CreateContainerRequest.CreateContainerBomModel>();
            foreach (var bom in container.SelectedRecipe.BOMDetails)
            {
                req.Boms.Add(new CreateContainerRequest.CreateContainerBomModel
                {
                    BomTypeId = (CreateContainerRequest.InventoryBomType)bom.bomTypeId.Value,
                    Length = bom.inchesUsedLength,
                    Width = bom.inchesUsedWidth,
                    MaterialId = bom.rawMaterialId,
                    Quantity = (double)bom.quantity
                });
            }

            try
            {
                var resp = await ApiClient.Dispatch<CreateRecipeResponse>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error", e.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// GetWood and GetCardboard differ only in the request type. Both return the server's
        /// RawMaterials, or null after an alert.
        /// </summary>
        public async Task<RawMaterials> GetWood()
        {
            var req = new GetRawMaterialsWoodRequest{};

            try
            {
                var resp = await ApiClient.Dispatch<RawMaterials>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error", e.ToString(), "Ok");
                return null;
            }
        }

        public async Task<RawMaterials> GetCardboard()
        {
            var req = new GetRawMaterialsCardboardRequest{ };

            try
            {
                var resp = await ApiClient.Dispatch<RawMaterials>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error", e.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Builds the update request by hand rather than with AutoMapper. IntlPart is always sent
        /// as an empty string, and height, width and length are converted to decimal. Unlike the
        /// other calls, a response whose status is not OK shows the server's Message and returns
        /// null, so null means either a failed status or an exception.
        /// </summary>
        public async Task<CreateContainerResponse> UpdateContainer(Container container)
        {
            var req = new UpdateContainerRequest
            {
                Id = container.id,
                Description = container.description,
                IntlPart = "",
                Height = (decimal)container.height,
                Width = (decimal)container.width,
                Length = (decimal)container.length,


            };

            foreach (var bom in container.bom)
            {
                // This uses the unqualified CreateContainerBomModel, which takes bomTypeId's value
                // directly with no enum cast.
                req.Boms.Add(new CreateContainerBomModel { BomTypeId = bom.bomTypeId.Value, Length = bom.inchesUsedLength, Width = bom.inchesUsedWidth, MaterialId = bom.rawMaterialId, Quantity = (double)bom.quantity });
            }

            var ser = System.Text.Json.JsonSerializer.Serialize(req);

            try
            {
                var resp = await ApiClient.Dispatch<CreateContainerResponse>(req);
                if (resp.StatusCode != HttpStatusCode.OK)
                {
                    await App.Current.MainPage.DisplayAlert("Error", resp.Message, "Ok");
                    return null;
                }
                else
                {
                    return resp.Content;
                }
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error", e.ToString(), "Ok");
                return null;
            }
           
        }

        /// <summary>
        /// Creates an unsaved container locally, without a server call, under the given parent. It
        /// gets three Folds BOM lines, one per dimension as marked. All three share the same
        /// material and inventory id and have zero inches used, ready for the user to fill in.
        /// </summary>
        public Container CreateNewContainer(int parentId = 0)
        {
            Container container = new Container();
            container.parentId = parentId;

            container.bom = new List<Container.Bom>();
            container.bom.Add(new Container.Bom { bomTypeId = (int)ContainerBomType.InventoryBomType.Folds, rawMaterialId = 16, inventory_Id = 16, inchesUsedLength = 0, inchesUsedWidth = 0, });//length
            container.bom.Add(new Container.Bom { bomTypeId = (int)ContainerBomType.InventoryBomType.Folds, rawMaterialId = 16, inventory_Id = 16, inchesUsedLength = 0, inchesUsedWidth = 0, });//width
            container.bom.Add(new Container.Bom { bomTypeId = (int)ContainerBomType.InventoryBomType.Folds, rawMaterialId = 16, inventory_Id = 16, inchesUsedLength = 0, inchesUsedWidth = 0, });//height
            return container;
        }


        /// <summary>
        /// Looks up containers by part number. The alert title names the method so this failure can
        /// be told apart from the others.
        /// </summary>
        public async Task<List<Container>> GetContainersByPartNumber(string partNo)
        {
            var req = new GetContainersByPartNumber { partNumber = partNo};

            try
            {
                var resp = await ApiClient.Dispatch<List<Container>>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error - GetContainerByPart", e.ToString(), "Ok");
                return null;
            }
        }

        public async Task<InventoryItem> GetInventoryItem(int inventoryId)
        {
            var req = new GetInventoryItem { inventoryId = inventoryId };

            try
            {
                var resp = await ApiClient.Dispatch<InventoryItem>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error - GetInventoryItem", e.ToString(), "Ok");
                return null;
            }
        }
        
        /// <summary>
        /// Sends the container id and quantity in a GetExpectedUsage request and returns the
        /// server's list as it comes.
        /// </summary>
        public async Task<List<PreUsageExpected>> GetPreUsageExpected(int containerId, int quantity)
        {
            var req = new GetExpectedUsage { ContainerId = containerId, Quantity = quantity };

            try
            {
                var resp = await ApiClient.Dispatch<List<PreUsageExpected>>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error - GetPreUsageExpected", e.ToString(), "Ok");
                return null;
            }
        }

    }
}
