namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios
{
    /// <summary>
    /// Dias de descanso semanal da jornada do funcionário (lidos do GPSJORNSEMANAL).
    /// </summary>
    public class Descansosemanal
    {
        public bool Segunda { get; set; }
        public bool Terca { get; set; }
        public bool Quarta { get; set; }
        public bool Quinta { get; set; }
        public bool Sexta { get; set; }
        public bool Sabado { get; set; }
        public bool Domingo { get; set; }
    }
}
