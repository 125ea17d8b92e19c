/*
 * Checks that enum members with different names share one stored number. Each value is written as
 * an Int32 and read back, as the shared database would do. An Assert.Equal over Stored therefore
 * passes only when the two names carry the same number. The casts to int pin single numbers, and
 * NotEqual and the Distinct count keep chosen names apart.
 */
using System;
using System.Linq;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Xunit;

namespace Belvevik.OnPremises.EContador.Tests
{
    // The numbers are stored in the shared database: a value written under one name must be read back under the others.
    public class EnumAliasTests
    {
        /// <summary>
        /// Convert.ToInt32 takes the member's number and Enum.ToObject rebuilds an enum from it;
        /// since enum equality compares numbers, Stored(B) equals A exactly when A and B are
        /// aliases.
        /// </summary>
        private static T Stored<T>(T value) => (T)Enum.ToObject(typeof(T), Convert.ToInt32(value));

        [Fact]
        public void StatusIntegracao_SuccessWrittenByRetornoIntegracaoIsReadAsSuccessEverywhere()
        {
            // The asserts below require NaoIniciado, Sucesso, Falha, Ativo and Processado all to
            // hold this one number, which must also differ from ErroConexao and Erro.
            var lido = Stored(StatusIntegracao.NaoIniciado);

            Assert.Equal(StatusIntegracao.Sucesso, lido);
            Assert.Equal(StatusIntegracao.Falha, lido);
            Assert.Equal(StatusIntegracao.Ativo, lido);
            Assert.Equal(StatusIntegracao.Processado, lido);
            // These pin fixed numbers: Integrado is 1, ErroInclusao 3 and RespostaVazia 5.
            Assert.Equal(1, (int)StatusIntegracao.Integrado);
            Assert.Equal(3, (int)StatusIntegracao.ErroInclusao);
            Assert.Equal(5, (int)StatusIntegracao.RespostaVazia);
            Assert.NotEqual(StatusIntegracao.Sucesso, StatusIntegracao.ErroConexao);
            Assert.NotEqual(StatusIntegracao.Sucesso, StatusIntegracao.Erro);
        }

        [Fact]
        public void ComandoIntegracao_AliasesShareOneValueAndPendingIsNonZero()
        {
            // NaoIntegrado must be 0, the value an unset field of this enum holds by default.
            Assert.Equal(0, (int)ComandoIntegracao.NaoIntegrado);
            Assert.Equal(ComandoIntegracao.Vazio, Stored(ComandoIntegracao.NaoIntegrar));
            Assert.Equal(ComandoIntegracao.incluir, Stored(ComandoIntegracao.Include));
            Assert.Equal(ComandoIntegracao.Alterar, Stored(ComandoIntegracao.Update));
            Assert.Equal(ComandoIntegracao.Excluir, Stored(ComandoIntegracao.Exclude));
            Assert.Equal(ComandoIntegracao.Afastar, Stored(ComandoIntegracao.Afastado));
            Assert.Equal(ComandoIntegracao.Demitir, Stored(ComandoIntegracao.Demissao));
            Assert.Equal(ComandoIntegracao.Enviar, Stored(ComandoIntegracao.EnvioPrevisao));
            Assert.NotEqual(ComandoIntegracao.Enviar, ComandoIntegracao.Automacao);
        }

        [Fact]
        public void FeriasComandos_EachCommandReachesItsOwnBranch()
        {
            Assert.Equal(FeriasComandos.Anular, Stored(FeriasComandos.AnularAgendamento));
            Assert.Equal(FeriasComandos.Excluir, Stored(FeriasComandos.ExcluirAgendamento));
            Assert.Equal(FeriasComandos.Cancelar, Stored(FeriasComandos.CancelarFerias));
            Assert.Equal(FeriasComandos.Confirmar, Stored(FeriasComandos.ConfirmarAgendamento));
            Assert.Equal(FeriasComandos.Ferias, Stored(FeriasComandos.ConfirmarFerias));
            // If any two of the five shared a number, Distinct would drop one and the count would
            // be 4.
            Assert.Equal(5, new[] { FeriasComandos.Anular, FeriasComandos.Excluir, FeriasComandos.Cancelar, FeriasComandos.Confirmar, FeriasComandos.Ferias }.Distinct().Count());
            // Pending rows are those above Nenhum; a downloaded booking (Adicionar) is not pending.
            Assert.False(FeriasComandos.Adicionar > FeriasComandos.Nenhum);
            // Enum comparison goes by number, so Confirmar must sort above Nenhum to count as
            // pending.
            Assert.True(FeriasComandos.Confirmar > FeriasComandos.Nenhum);
        }

        [Fact]
        public void FeriasStatusAndCondicao_AliasesShareOneValue()
        {
            // Together with the next line, AguardandoConfirmacao, NaoAnalisado and Pendente must
            // all be one number.
            Assert.Equal(FeriasStatus.AguardandoConfirmacao, Stored(FeriasStatus.Pendente));
            Assert.Equal(FeriasStatus.NaoAnalisado, Stored(FeriasStatus.Pendente));
            Assert.Equal(FeriasStatus.AgendamentoConfirmado, Stored(FeriasStatus.Confirmado));
            Assert.Equal(FeriasStatus.FeriasConfirmadas, Stored(FeriasStatus.Finalizado));
            Assert.Equal(CondicaoFuncionario.Desligado, Stored(CondicaoFuncionario.Inativo));
        }
    }
}
