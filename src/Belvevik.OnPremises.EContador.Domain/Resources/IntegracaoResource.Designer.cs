namespace Belvevik.OnPremises.EContador.Domain.Resources {
    /// <summary>
    ///   Uma classe de recurso fortemente tipado, para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente,
    // ou recrie o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class IntegracaoResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal IntegracaoResource() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache usada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoResource", typeof(IntegracaoResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam esta classe de recurso fortemente tipada.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a {cronogramaControleParcelamentoId}-{numeroParcela}.
        /// </summary>
        internal static string DocumentoTipoCobrancas {
            get {
                return ResourceManager.GetString("DocumentoTipoCobrancas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a {situacaoFolhaId}-{tipoFolhaId}-{empresaExternoId}-{competencia:MM-yyyy}.
        /// </summary>
        internal static string DocumentoTipoDP {
            get {
                return ResourceManager.GetString("DocumentoTipoDP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a {empresaExternoId}-{inicio:MM-yyyy}-{fim:MM-yyyy}.
        /// </summary>
        internal static string DocumentoTipoEscrituraFiscal {
            get {
                return ResourceManager.GetString("DocumentoTipoEscrituraFiscal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a {tagDocumento}-{empresaExternoId}-{inicio:MM-yyyy}-{fim:MM-yyyy}.
        /// </summary>
        internal static string DocumentoTipoGuias {
            get {
                return ResourceManager.GetString("DocumentoTipoGuias", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a {empresaExternoId}-{competencia:MM-yyyy}.
        /// </summary>
        internal static string DocumentoTipoOutros {
            get {
                return ResourceManager.GetString("DocumentoTipoOutros", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Imune.
        /// </summary>
        internal static string IndicadorRegimeImune {
            get {
                return ResourceManager.GetString("IndicadorRegimeImune", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a ISENTA.
        /// </summary>
        internal static string IndicadorRegimeIsenta {
            get {
                return ResourceManager.GetString("IndicadorRegimeIsenta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a AUTOMÁTICA .
        /// </summary>
        internal static string IndicadorRegimeLucroArbitrado {
            get {
                return ResourceManager.GetString("IndicadorRegimeLucroArbitrado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a CAIXA.
        /// </summary>
        internal static string IndicadorRegimeLucroPresumidoCaixa {
            get {
                return ResourceManager.GetString("IndicadorRegimeLucroPresumidoCaixa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a COMPETÊNCIA.
        /// </summary>
        internal static string IndicadorRegimeLucroPresumidoCompetencia {
            get {
                return ResourceManager.GetString("IndicadorRegimeLucroPresumidoCompetencia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a LUCRO REAL.
        /// </summary>
        internal static string IndicadorRegimeLucroReal {
            get {
                return ResourceManager.GetString("IndicadorRegimeLucroReal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a ESTIMADO.
        /// </summary>
        internal static string IndicadorRegimeLucroRealEstimado {
            get {
                return ResourceManager.GetString("IndicadorRegimeLucroRealEstimado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a EPP.
        /// </summary>
        internal static string IndicadorRegimeSimplesNacionalEPP {
            get {
                return ResourceManager.GetString("IndicadorRegimeSimplesNacionalEPP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a   EMPRESA INDIVIDUAL.
        /// </summary>
        internal static string IndicadorRegimeSimplesNacionalME {
            get {
                return ResourceManager.GetString("IndicadorRegimeSimplesNacionalME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Belvevik.OnPremises.EContador.Domain - Erro ao atualizar a tabela de empresa no proesol.
        ///
        ///{$stackTrace: {$mensagem}}.
        /// </summary>
        internal static string MessageErroAoAtualizarEmpresaTabela {
            get {
                return ResourceManager.GetString("MessageErroAoAtualizarEmpresaTabela", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Belvevik.OnPremises.EContador.Domain - Erro ao atualizar a tabela de usuário no proesol.
        ///
        ///{$stackTrace: {$mensagem}}.
        /// </summary>
        internal static string MessageErroAoAtualizarUsuarioTabela {
            get {
                return ResourceManager.GetString("MessageErroAoAtualizarUsuarioTabela", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Belvevik.OnPremises.EContador.Domain - Erro ao excluir a tabela de usuário no proesol.
        ///
        ///{$stackTrace: {$mensagem}}.
        /// </summary>
        internal static string MessageErroAoExcluirUsuarioTabela {
            get {
                return ResourceManager.GetString("MessageErroAoExcluirUsuarioTabela", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Belvevik.OnPremises.EContador.Domain - Erro ao excluir a tabela de empresas no proesol.
        ///
        ///{$stackTrace: {$mensagem}}.
        /// </summary>
        internal static string MessageErroAoExluirEmpresaTabela {
            get {
                return ResourceManager.GetString("MessageErroAoExluirEmpresaTabela", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a FÍSICA.
        /// </summary>
        internal static string PersonalidadeFisica {
            get {
                return ResourceManager.GetString("PersonalidadeFisica", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a                 GAP_EMPRESA.ATIVAR_EMPRESA = GAP_USUARIO.ATIVO,
        ///                GAP_USUARIO.Email = FUNC_BUSCA_EMAIL_USUARIO (FUNC_BUSCA_CODIGO_EMPRESA(0,{0})
        ///            ,{0},1).
        /// </summary>
        internal static string TabelaGAPxEContador {
            get {
                return ResourceManager.GetString("TabelaGAPxEContador", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Elegível.
        /// </summary>
        internal static string TagRegimeTributarioEContador1 {
            get {
                return ResourceManager.GetString("TagRegimeTributarioEContador1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Optante SN/MEI.
        /// </summary>
        internal static string TagRegimeTributarioEContador2 {
            get {
                return ResourceManager.GetString("TagRegimeTributarioEContador2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Automática.
        /// </summary>
        internal static string TagRegimeTributarioEContador3 {
            get {
                return ResourceManager.GetString("TagRegimeTributarioEContador3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Presumido (Competência).
        /// </summary>
        internal static string TagRegimeTributarioEContador4 {
            get {
                return ResourceManager.GetString("TagRegimeTributarioEContador4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Real (Estimado).
        /// </summary>
        internal static string TagRegimeTributarioEContador5 {
            get {
                return ResourceManager.GetString("TagRegimeTributarioEContador5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Presumido (Caixa).
        /// </summary>
        internal static string TagRegimeTributarioEContador6 {
            get {
                return ResourceManager.GetString("TagRegimeTributarioEContador6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Imune.
        /// </summary>
        internal static string TagRegimeTributarioEContador8 {
            get {
                return ResourceManager.GetString("TagRegimeTributarioEContador8", resourceCulture);
            }
        }
    }
}
