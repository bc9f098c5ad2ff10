/*
 * Compares contact users by Id and relabels users whose names collide by appending their Id in
 * brackets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter 
{ 
    public class ContactUserComparer : IEqualityComparer<ContactUser>
    {
        public bool Equals(ContactUser x, ContactUser y)
        {
            // A user with a null or empty Id never compares equal, not even to itself, and
            // GetHashCode puts all such users at 0.
            if (x == null || y == null || string.IsNullOrEmpty(x.Id) || string.IsNullOrEmpty(y.Id)) return false;
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(ContactUser obj)
        {
            if (obj == null) return 0;
            if (string.IsNullOrEmpty(obj.Id)) return 0;
            return obj.Id.GetHashCode();
        }
    }
 
    public class ContactUtils
    {
        public static List<ContactUser> AddIdWhenNameRepeat(List<ContactUser> users)
        {
            // Sorting by Name puts equal names side by side, so checking both neighbours finds
            // every duplicate. For example, Ann, Bob (Id 7) and Bob (Id 9) give Ann, Bob[7] and
            // Bob[9]. The result is in sorted order and holds only Id and Name.
            List<ContactUser> source = users.OrderBy(x => x.Name).ToList();
            List<ContactUser> newUsers = new List<ContactUser>();
            var count = source.Count();
            for (var i = 0; i < count; i++)
            {
                var user = source[i];
                string newName = user.Name;
                if ( i-1>=0 && source[i - 1].Name == user.Name ||
                        i+1<count && user.Name == source[i + 1].Name)
                {
                    newName = user.Name + "["+ user.Id + "]";
                }
                newUsers.Add(new ContactUser { Id= user.Id, Name = newName });
            }
            return newUsers;
        }
    }
}
