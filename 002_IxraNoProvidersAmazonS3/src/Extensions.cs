/*
 * Helpers shared by the provider: creating a profile property definition when it is absent,
 * spotting requests that carry a fileticket query value, wrapping one value as a sequence, and
 * running an action over any sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using IxraNo.Providers.AmazonS3.Permissions;
using DotNetNuke.Common.Lists;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Profile;
using DotNetNuke.Entities.Users;
using DotNetNuke.Services.FileSystem;

namespace IxraNo.Providers.AmazonS3
{
    internal static class Extensions
    {
        public static void EnsureProfilePropertyExists(string profilePropertyName, int portalId)
        {
            // Adds only when the portal has no definition of that name; new ones are 64-long text
            // fields in category S3, visible to admins only.
            if (ProfileController.GetPropertyDefinitionByName(portalId, profilePropertyName) == null)
                ProfileController.AddPropertyDefinition(new ProfilePropertyDefinition(portalId)
                    {
                        DataType = new ListController().GetListEntryInfo("DataType", "Text").EntryID,
                        Length = 64,
                        DefaultValue = string.Empty,
                        PropertyCategory = "S3",
                        PropertyName = profilePropertyName,
                        Visibility = UserVisibilityMode.AdminOnly,
                        Visible = true,
                    });
        }

        public static bool IsDirectFileRequest(this HttpContext httpContext)
        {
            // False when there is no HTTP context or request, so callers outside a request are
            // treated as not direct.
            return httpContext != null && httpContext.Request != null && !string.IsNullOrEmpty(httpContext.Request.QueryString["fileticket"]);
        }

        public static IEnumerable<T> ToEnumerable<T>(this T element)
        {
            // Yields exactly one element, even when that element is null.
            return Enumerable.Repeat(element, 1);
        }

        /// <summary>
        /// Lets IList-typed collections, such as the reader list in CompositeDataReader, use
        /// ForEach.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
        {
            foreach (T element in sequence) action(element);
        }
    }
}
