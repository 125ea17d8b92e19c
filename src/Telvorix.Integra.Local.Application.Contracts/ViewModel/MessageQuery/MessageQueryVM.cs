/*
 * Generic base for message queries that ties an index definition type to a property filter type.
 * The constraints force each filter's IndexDef to be TPropertyIndexDef. Paging uses Skip and Take.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery
{
    public class MessageQueryVM<TIndexDef, TPropertyIndexDef, TPropertiesVM>
        where TIndexDef : MessageQueryIndexDefVM
        where TPropertyIndexDef : MessageQueryPropertyIndexDefVM
        where TPropertiesVM : MessageQueryPropertyVM<TPropertyIndexDef>
    {
        private const int _takeDefault = 100;
        private const int _version = 1;

        public TIndexDef IndexDef { get; set; }
        public Guid Id { get; set; }
        public string ViewName { get; set; }
        /// <summary>
        /// Starts at 1 but is settable, so deserialized input can carry another number.
        /// </summary>
        public int Version { get; set; } = _version;
        /// <summary>
        /// Defaults to 100; with Skip at its default of 0, a fresh query asks for the first 100
        /// items.
        /// </summary>
        public int Take { get; set; } = _takeDefault;
        public bool UseInterval { get; set; }
        public int Skip { get; set; }
        public bool OrderDesc { get; set; }

        /// <summary>
        /// Colections that can be use in query, ignored values will not be searched (from query or viewName)
        /// </summary>
        public IEnumerable<TPropertiesVM> Properties { get; set; }
    }
}
