/*
 * Groups an AnoExercicio, a Cpf, file content, a file name, a path and two timestamps, and derives
 * AnoBase from AnoExercicio instead of storing it.
 */
using System;

namespace Telvorix.AnalirLight.Data.Models
{
    public class Declaracao
    {
        public int AnoBase
        {
            get
            {
                // An AnoExercicio of 0 or below gives 0 rather than a negative year, so 10 gives 9
                // but -3 gives 0.
                if (AnoExercicio <= 0)
                {
                    return 0;
                }

                return AnoExercicio - 1;
            }
        }
        public int AnoExercicio { get; set; }
        public string Cpf { get; set; }
        public byte[] ArquivoContent { get; set; }
        public string ArquivoNome { get; set; }
        public string Path { get; set; }
        public DateTime DataArquivoCriacao { get; set; }
        public DateTime DataArquivoAtualizacao { get; set; }
    }
}
