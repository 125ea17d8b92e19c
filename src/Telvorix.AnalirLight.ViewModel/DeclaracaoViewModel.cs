/*
 * Bindable row model for a declaration. Each property except RetryCount stores its value through
 * the base class's SetField and passes the property's name, so bindings can be notified. IsError
 * reports whether Status matches one of three sync-failure messages.
 */
using Telvorix.AnalirLight.Core;
using Telvorix.AnalirLight.Resources;

namespace Telvorix.AnalirLight.ViewModel
{
    public class DeclaracaoViewModel : TelvorixViewModel
    {
        private int _id;
        private string _status;
        private string _cpf;
        private string _AnoExercicio;
        private string _DataSincronizar;

        public int Id
        {
            get { return _id; }
            set { SetField(ref _id, value, nameof(Id)); }
        }

        public string Status
        {
            get { return _status; }
            set { SetField(ref _status, value, nameof(Status)); }
        }

        /// <summary>
        /// Computed on each read, not stored. It is true only when Status exactly equals
        /// msgSyncFailed, msgFileOrPathInvalid or msgSyncFailRetry, using the ordinal comparison
        /// that string.Equals performs.
        /// </summary>
        public bool IsError
        {
            get
            {
                return Status.Equals(MessageResources.msgSyncFailed) ||
                       Status.Equals(MessageResources.msgFileOrPathInvalid) ||
                       Status.Equals(MessageResources.msgSyncFailRetry);
            }
            
        }

        public string Cpf
        {
            get { return _cpf; }
            set { SetField(ref _cpf, value, nameof(Cpf)); }
        }

        public string AnoExercicio
        {
            get { return _AnoExercicio; }
            set { SetField(ref _AnoExercicio, value, nameof(AnoExercicio)); }
        }

        public string DataSincronizar
        {
            get { return _DataSincronizar; }
            set { SetField(ref _DataSincronizar, value, nameof(DataSincronizar)); }
        }

        /// <summary>
        /// Plain auto-property: unlike the others it does not go through SetField.
        /// </summary>
        public int RetryCount { get; set; }
    }
}
