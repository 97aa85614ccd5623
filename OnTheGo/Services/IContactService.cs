/*
 * Contact lookup: All returns UserContact items asynchronously, while Find returns one contact
 * synchronously for a search string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using OnTheGo.Models;

namespace OnTheGo.Services
{
    public interface IContactService
    {
        Task<IEnumerable<UserContact>> All();

        UserContact Find(string searchString);
    }
}
