/*
 * HTTP endpoints under api/savedImages list, create, compare and delete saved images and the tasks
 * that produce or use them. Every action reads the caller's organization unit id from
 * HttpContext.Items and asks a fresh CascadeAccessHelper whether that unit may view, modify or
 * remove the image or client involved. Reads load whole tables with eager includes and filter in
 * memory. Writes change tracked entities and commit them with one Context.SaveChanges at the end.
 * Create and compare hand the prepared task to SavedImagesProcessor on the same Context before
 * that save.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.EntityFrameworkCore;

using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
using ElvaLor.Enterprise.Server.Properties;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    [Route("api/savedImages")]
    public class SavedImagesController : BaseController
    {
        [HttpGet("")]
        [CustomAuthorize(RolePermissions.CreateSavedImages, RolePermissions.StartStopTakeSavedImages, RolePermissions.RemoveSavedImages)]
        public IActionResult GetSavedImages()
        {
            Logger.Trace("Return all saved images");

            // OrganizationUnit is included because the access check below evaluates each image
            // against the caller's unit; filtering happens after ToList, so every saved image is
            // loaded before the per-row check.
            var images = Context.SavedImages.Include(p => p.OrganizationUnit).ToList();

            // The unit id is placed in HttpContext.Items before the action runs; unboxing a
            // missing item to int throws instead of yielding zero.
            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var cah = new CascadeAccessHelper(Context);

            // Only images whose check reports CanView are returned; an empty list is a valid 200
            // result, not a 404.
            images = images.Where(p => cah.CheckSavedImageAccess(orgUnitId, p).CanView).ToList();

            return GenerateAResponse(images);
        }

        [HttpGet("tasks")]
        [CustomAuthorize(RolePermissions.CreateSavedImages, RolePermissions.StartStopTakeSavedImages, RolePermissions.RemoveSavedImages)]
        public IActionResult GetSavedImagesTasks()
        {
            Logger.Trace("Return all saved images tasks");

            // Visibility of a task is decided by its target client, not by its image, so
            // TargetClient must be loaded for the filter.
            var tasks = Context.SavedImagesTasks.Include(p => p.Image).Include(p => p.TargetClient).ToList();

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var cah = new CascadeAccessHelper(Context);

            tasks = tasks.Where(p => cah.CheckClientAccess(orgUnitId, p.TargetClient).CanView).ToList();

            return GenerateAResponse(tasks);
        }

        [HttpPut("tasks/unpin")]
        [CustomAuthorize(RolePermissions.CreateSavedImages, RolePermissions.StartStopTakeSavedImages, RolePermissions.RemoveSavedImages)]
        public IActionResult UnpinTask([FromBody] int id)
        {
            Logger.Trace("editing saved image task id = {0}", id);

            // Both related entities and their organization units are included because whichever
            // one is present drives the access check below.
            var task = Context.SavedImagesTasks.Include(p => p.Image).Include(p => p.Image.OrganizationUnit)
                .Include(p => p.TargetClient).Include(p => p.TargetClient.OrganizationUnit).SingleOrDefault(p => p.ID == id);

            if (task == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "SAVEDIMAGE_TASK_NOT_FOUND");
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];

            // The image takes precedence: when a task has an image, only image rights are checked
            // and the client is not consulted.
            if (task.Image != null)
            {
                var helper = new CascadeAccessHelper(Context);

                if (!helper.CheckSavedImageAccess(orgUnitId, task.Image).CanModify)
                {
                    Logger.Error("Saved image task {0} cannot be edited by this user", id);
                    return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", 0);
                }
            }
            else if (task.TargetClient != null)
            {
                var helper = new CascadeAccessHelper(Context);

                if (!helper.CheckClientAccess(orgUnitId, task.TargetClient).CanModify)
                {
                    Logger.Error("Saved image task {0} cannot be edited by this user", id);
                    return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", 0);
                }
            }

            // Pinned is the only field changed; the entity is tracked, so SaveChanges writes just
            // this update.
            task.Pinned = false;

            Context.SaveChanges();

            return GenerateAResponse();
        }

        /// <summary>
        /// Same lookup and access rules as UnpinTask; only the value written to Pinned differs.
        /// </summary>
        [HttpPut("tasks/pin")]
        [CustomAuthorize(RolePermissions.CreateSavedImages, RolePermissions.StartStopTakeSavedImages, RolePermissions.RemoveSavedImages)]
        public IActionResult PinTask([FromBody] int id)
        {
            Logger.Trace("editing saved image task id = {0}", id);

            var task = Context.SavedImagesTasks.Include(p => p.Image).Include(p => p.Image.OrganizationUnit)
                .Include(p => p.TargetClient).Include(p => p.TargetClient.OrganizationUnit).SingleOrDefault(p => p.ID == id);

            if (task == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "SAVEDIMAGE_TASK_NOT_FOUND");
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];

            if (task.Image != null)
            {
                var helper = new CascadeAccessHelper(Context);

                if (!helper.CheckSavedImageAccess(orgUnitId, task.Image).CanModify)
                {
                    Logger.Error("Saved image task {0} cannot be edited by this user", id);
                    return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", 0);
                }
            }
            else if (task.TargetClient != null)
            {
                var helper = new CascadeAccessHelper(Context);

                if (!helper.CheckClientAccess(orgUnitId, task.TargetClient).CanModify)
                {
                    Logger.Error("Saved image task {0} cannot be edited by this user", id);
                    return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", 0);
                }
            }

            task.Pinned = true;

            Context.SaveChanges();

            return GenerateAResponse();
        }

        [HttpDelete("tasks/{id:int}")]
        [CustomAuthorize(RolePermissions.CreateSavedImages, RolePermissions.StartStopTakeSavedImages, RolePermissions.RemoveSavedImages)]
        public IActionResult DeleteTask(int id)
        {
            Logger.Trace("deleting saved image task id = {0}", id);

            var task = Context.SavedImagesTasks.Include(p => p.Image).Include(p => p.Image.OrganizationUnit)
                .Include(p => p.TargetClient).Include(p => p.TargetClient.OrganizationUnit).SingleOrDefault(p => p.ID == id);

            if (task == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "SAVEDIMAGE_TASK_NOT_FOUND");
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];

            if (task.Image != null)
            {
                var helper = new CascadeAccessHelper(Context);

                // Deleting a task tied to an image needs CanRemove on that image rather than
                // CanModify.
                if (!helper.CheckSavedImageAccess(orgUnitId, task.Image).CanRemove)
                {
                    Logger.Error("Saved image task {0} cannot be deleted by this user", id);
                    return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", 0);
                }
            }
            else if (task.TargetClient != null)
            {
                var helper = new CascadeAccessHelper(Context);

                if (!helper.CheckClientAccess(orgUnitId, task.TargetClient).CanModify)
                {
                    Logger.Error("Saved image task {0} cannot be deleted by this user", id);
                    return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", 0);
                }
            }


            // Only the task row is removed here; the saved image it points to is left in place and
            // is deleted through DeleteSavedImage.
            Context.SavedImagesTasks.Remove(task);
            Context.SaveChanges();

            Logger.Trace("Saved Image task (id ={0}) deleted successfully", id);

            return GenerateAResponse();
        }

        [HttpDelete("{id:int}")]
        [CustomAuthorize(RolePermissions.CreateSavedImages, RolePermissions.StartStopTakeSavedImages, RolePermissions.RemoveSavedImages)]
        public IActionResult DeleteSavedImage(int id)
        {
            Logger.Trace("deleting saved image id = {0}", id);

            // Existence is checked before access, so an unknown id gives 404 regardless of the
            // caller's rights.
            var image = Context.SavedImages.Include(p => p.OrganizationUnit).SingleOrDefault(p => p.ID == id);

            if (image == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "SAVEDIMAGE_NOT_FOUND");
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];

            var helper = new CascadeAccessHelper(Context);

            if (!helper.CheckSavedImageAccess(orgUnitId, image).CanRemove)
            {
                Logger.Error("Saved image {0} cannot be deleted by this user", id);
                return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", 0);
            }

            // An image still referenced by any task by ImageID is refused with 409, so tasks must
            // be deleted first.
            if (Context.SavedImagesTasks.Any(p => p.ImageID == id))
            {
                return GenerateAResponse(StatusCodes.Status409Conflict, "There are tasks that refers to this image");
            }

            Context.SavedImages.Remove(image);
            Context.SaveChanges();

            Logger.Trace("Saved Image (id ={0}) deleted successfully", id);

            return GenerateAResponse();
        }

        [HttpPost("compare")]
        [CustomAuthorize(RolePermissions.CreateSavedImages, RolePermissions.StartStopTakeSavedImages, RolePermissions.RemoveSavedImages)]
        public IActionResult CompareSavedImage([FromBody] SavedImagesTaskDTO dto)
        {
            // The body wraps the task with a list of client ids; the fields set on task below are
            // what the processor later reads through dto.
            var task = dto.Task;

            Logger.Trace("creating saved image task");

            if (!task.ImageID.HasValue)
            {
                return GenerateAResponse(StatusCodes.Status400BadRequest, "Error. ImageID is null");
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);

            // Unknown ids in ClientIds are dropped by the query rather than rejected.
            var clients = Context.Clients.Include(p => p.OrganizationUnit)
                .Where(p => dto.ClientIds.Contains(p.ID)).ToList();

            // ClientIds is rewritten to the permitted subset so the processor only ever sees
            // clients the caller may modify. For example, a request for [3, 5, 9] where 9 does not
            // exist and 3 fails the check continues with [5].
            clients = clients.Where(p => helper.CheckClientAccess(orgUnitId, p).CanModify).ToList();
            dto.ClientIds = clients.Select(p => p.ID).ToArray();

            // When nothing survives the filter, the request ends here with 404, before the image
            // is even looked up.
            if (!clients.Any())
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "AGENT_NOT_FOUND");
            }

            // The ImageID from the body is resolved to a tracked entity, and its access is checked
            // separately from the clients'.
            var img = Context.SavedImages.Include(p => p.OrganizationUnit).SingleOrDefault(p => p.ID == task.ImageID);

            if (img == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "SAVEDIMAGE_NOT_FOUND");
            }

            if (!helper.CheckSavedImageAccess(orgUnitId, img).CanModify)
            {
                Logger.Error("Image {0} cannot be used by this user", img.ID);
                return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", 0);
            }

            // The loaded image replaces whatever image object came in the body, so only the id
            // from the request is used.
            task.Image = img;
            // StartTime uses local server time through DateTime.Now.
            task.StartTime = DateTime.Now;
            task.ProgressState = SavedImagesTask.ProgressStates.InProgress;
            task.TaskType = SavedImagesTask.SavedImagesTaskType.Compare;

            var processor = new SavedImagesProcessor(Context);
            // The processor shares this Context, so SaveChanges below commits whatever it staged
            // on it together with the task fields set above.
            processor.CreateTask(dto);

            Context.SaveChanges();

            return GenerateAResponse();
        }

        [HttpPost("new")]
        [CustomAuthorize(RolePermissions.CreateSavedImages, RolePermissions.StartStopTakeSavedImages, RolePermissions.RemoveSavedImages)]
        public IActionResult CreateSavedImage([FromBody] SavedImagesTask task)
        {
            Logger.Trace("creating saved image task");

            // This path targets exactly one client given by TargetClientID, unlike compare, which
            // takes a list of clients.
            if (!task.TargetClientID.HasValue)
            {
                return GenerateAResponse(StatusCodes.Status400BadRequest, "Error. TargetClientID is null");
            }

            var client = Context.Clients.Include(p => p.OrganizationUnit).SingleOrDefault(p => p.ID == task.TargetClientID);

            if (client == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "AGENT_NOT_FOUND");
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);

            // Creating an image from a client needs modify rights on that client; no image access
            // check applies because the image is new.
            if (!helper.CheckClientAccess(orgUnitId, client).CanModify)
            {
                Logger.Error("Client {0} cannot be deleted by this user", client.ID);
                return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", 0);
            }

            task.TargetClient = client;
            task.StartTime = DateTime.Now;
            task.ProgressState = SavedImagesTask.ProgressStates.InProgress;
            task.TaskType = SavedImagesTask.SavedImagesTaskType.Create;
            // A new SavedImage always replaces any image sent in the body, so a client-supplied id
            // or organization unit is ignored. The new image belongs to the caller's unit. Name
            // and Comment are copied from the body's image or default to "" when it is absent; a
            // body image with a null Comment still copies null.
            task.Image = new SavedImage
            {
                Name = task.Image == null ? "" : task.Image.Name,
                Comment = task.Image == null ? "" : task.Image.Comment,
                OrganizationUnitId = orgUnitId
            };

            var processor = new SavedImagesProcessor(Context);
            // Unlike compare, the bare task is passed without a client list; the single target is
            // already set on TargetClient.
            processor.CreateTask(task);

            Context.SaveChanges();

            return GenerateAResponse();
        }
    }
}
