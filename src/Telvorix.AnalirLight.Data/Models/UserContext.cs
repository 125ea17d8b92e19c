/*
 * Extends BaseEntity with Login, NumeroCol and an integer PermittedAnoExercicio, and its
 * constructor only calls the base one.
 */
using Telvorix.AnalirLight.Contracts.Core;

namespace Telvorix.AnalirLight.Data.Models
{
    public class UserContext : BaseEntity
    {
        public UserContext() : base() { }

        public string NumeroCol { get; set; }

        public string Login { get; set; }

        public int PermittedAnoExercicio { get; set; }
    }
}
