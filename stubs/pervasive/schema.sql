-- Pervasive PSQL stand-in (PostgreSQL 15): the Pervasive dialect the 048 repositories use, and the tables they read and
-- write. Each Pervasive database is a schema here: BELVEVIKECONT (integration), CPROEMP50 (program), CPROEMP50FOLHA
-- (payroll of proemp CPROEMP50), CBELVEVIK (operators). Loaded into the database named after the user (psqlODBC connects there).
DROP FUNCTION IF EXISTS public."if"(boolean, anycompatible, anycompatible);
DROP FUNCTION IF EXISTS public."if"(boolean, integer, varchar);
CREATE OR REPLACE FUNCTION public."if"(boolean, text, text) RETURNS text
  LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN $1 THEN $2 ELSE $3 END';
CREATE OR REPLACE FUNCTION public."if"(boolean, integer, text) RETURNS text
  LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN $1 THEN $2::text ELSE $3 END';
CREATE OR REPLACE FUNCTION public.ifnull(anycompatible, anycompatible) RETURNS anycompatible
  LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';
DO $$ BEGIN
  CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
EXCEPTION WHEN duplicate_function THEN NULL; END $$;

CREATE SCHEMA IF NOT EXISTS belvevikecont;
CREATE TABLE IF NOT EXISTS belvevikecont.ClienteConfig(ClienteConfigId serial PRIMARY KEY, CodigoCliente int, CodigoCrm int, Cnpj bigint);
CREATE TABLE IF NOT EXISTS belvevikecont.ProempConfig(ProempConfigId serial PRIMARY KEY, Proemp varchar(50), Endereco varchar(255),
  EnderecoLogicoProemp varchar(255), EnderecoLogicoBelvevikWin varchar(255), BelvevikWin varchar(255));
CREATE TABLE IF NOT EXISTS belvevikecont.Empresa(EmpresaId serial PRIMARY KEY, Codigo varchar(10), IntegracaoComandoId int, SituacaoId int);
CREATE TABLE IF NOT EXISTS belvevikecont.Usuario(UsuarioId serial PRIMARY KEY, Codigo varchar(10), IntegracaoComandoId int, SituacaoId int);
CREATE TABLE IF NOT EXISTS belvevikecont.PermissaoEmp(UsuarioId int, CodigoEmpresa varchar(10));
CREATE TABLE IF NOT EXISTS belvevikecont.Funcionarios(FuncionarioId serial PRIMARY KEY, EmpresaCodigo varchar(10), FuncionarioCodigo varchar(10),
  InicioAfastamento timestamp, FimAfastamento timestamp, DescricaoAfastamento varchar(100), IntegracaoComandoId int, SituacaoId int);
CREATE TABLE IF NOT EXISTS belvevikecont.Contratos(ContratoId serial PRIMARY KEY, EmpresaCodigo varchar(10), FuncionarioCodigo varchar(10),
  TipodeContrato int, Vencimento timestamp, Prorrogacao timestamp, IntegracaoComandoId int, SituacaoId int);
CREATE TABLE IF NOT EXISTS belvevikecont.Eventos(EventoId serial PRIMARY KEY, Codigo varchar(10), Descricao varchar(100), Complemento varchar(100),
  Observacao varchar(255), TipoUnidade int, TipoNatureza int, Tipo int, Ativo smallint, StatusIntegradorId int, IntegracaoComandoId int);
CREATE TABLE IF NOT EXISTS belvevikecont.Ferias(FeriasId serial PRIMARY KEY, EmpresaCodigo varchar(10), FuncionarioCodigo varchar(10),
  FeriasIntegradorId int, AquisitivoDe timestamp, AquisitivoAte timestamp, UsufruidoDe timestamp, UsufruidoAte timestamp, Pagamento timestamp,
  AbonoData timestamp, AbonoDias int, Adiantamento13 smallint, Anotacao varchar(1000), Observacao varchar(1000), StatusIntegradorId int,
  IntegracaoComandoId int);
CREATE TABLE IF NOT EXISTS belvevikecont.PrevisaoFerias(PrevisaoFeriasId serial PRIMARY KEY, EmpresaCodigo varchar(10), FuncionarioCodigo varchar(10),
  PerAquisitivoInicio timestamp, PerAquisitivoFim timestamp, DataVencimento timestamp, DataConcessao timestamp, IntegracaoComandoId int, SituacaoId int);
CREATE TABLE IF NOT EXISTS belvevikecont.NotificacaoRescisao(NotificaRescisaoId serial PRIMARY KEY, EmpresaCodigo varchar(10),
  FuncionarioCodigo varchar(10), Documento varchar(255), TipoAviso varchar(50), Emissor varchar(100), SolicitacaoData timestamp,
  Simulacao smallint, TipoDesligamento int, StatusNotificacao int);
CREATE TABLE IF NOT EXISTS belvevikecont.MotivoDesligamento(MotivoDesligamentoId serial PRIMARY KEY, MotivoDesligCodigo int);
CREATE TABLE IF NOT EXISTS belvevikecont.integracaoLog(IntegracaoLogId serial PRIMARY KEY, IntegracaoComandoId int, UsuarioId int, EmpresaId int,
  ProempConfigId int, mensagem varchar(4000), datahora timestamp, DocumentoId int, FuncionarioId int, ContratoId int, PrevisaoFeriasId int,
  FeriasId int, EventoId int);
CREATE TABLE IF NOT EXISTS belvevikecont.comunicacaoLog(ComunicacaoLogId serial PRIMARY KEY, SituacaoId int, DataHora timestamp,
  FilePath varchar(255), Mensagem varchar(4000));
CREATE TABLE IF NOT EXISTS belvevikecont.Documento(DocumentoId serial PRIMARY KEY, Identificacao varchar(100), EmpresaId int,
  IntegracaoComandoId int, SituacaoId int);
CREATE TABLE IF NOT EXISTS belvevikecont.ParametrosDoc(DocumentoId int, TituloRelatorio varchar(100), Descricao varchar(255),
  CategoriaTipoId int, CaminhoArquivo varchar(255), ArquivoNome varchar(100), ExtensaoId int, VencimentoData timestamp, Valor varchar(20),
  DocumentoTipoId int, OperadorCodigo varchar(10), Executavel varchar(100), ApuracaoPeriodo timestamp, Observacao varchar(255),
  NumeroReferencia varchar(50), ReceitaCodigo varchar(20), DataInicioCalculo timestamp, SistemaId int);
CREATE TABLE IF NOT EXISTS belvevikecont.TipoDocumento(TipoDocumentoId int PRIMARY KEY, Descricao varchar(100));
CREATE TABLE IF NOT EXISTS belvevikecont.Extensao(ExtensaoId int PRIMARY KEY, Descricao varchar(10));
CREATE TABLE IF NOT EXISTS belvevikecont.Sistema(SistemaId int PRIMARY KEY, Descricao varchar(50));
CREATE TABLE IF NOT EXISTS belvevikecont.TituloDocumento(TituloDocumentoId int PRIMARY KEY, Descricao varchar(100));

CREATE SCHEMA IF NOT EXISTS cproemp50;
CREATE TABLE IF NOT EXISTS cproemp50.prg_empresa_btr(codigobtr varchar(10), razsoc varchar(100), uf varchar(2), apelido varchar(100),
  cnpjcpf varchar(20), email varchar(100), inscest varchar(20), inscmun varchar(20), cep varchar(8), integracao varchar(1),
  tipolograd varchar(10), logradouro varchar(100), numero varchar(10), complemento varchar(60), bairro varchar(60),
  codcnaefiscal varchar(10), telddd varchar(4), tel varchar(10), irregimeTributacao varchar(2), personalidad varchar(1), cod_ibge varchar(5));
CREATE TABLE IF NOT EXISTS cproemp50.prg_cnae2007(codigo varchar(10), descr varchar(100));
CREATE TABLE IF NOT EXISTS cproemp50.prg_uf(uf varchar(2), ibge varchar(2));

CREATE SCHEMA IF NOT EXISTS cproemp50folha;
CREATE TABLE IF NOT EXISTS cproemp50folha.folGpsFuncionario(EmpresaCodigo varchar(10), FuncionarioCodigo varchar(10), DivisaoRH varchar(9),
  AdmissaoData varchar(8), DemissaoData varchar(8), NascimentoData varchar(8), CpfNumero varchar(14), FuncionarioNome varchar(100),
  Tiposalario varchar(2), Email varchar(100), EstadoCivil varchar(2), Nacionalidade varchar(3), PisNumero varchar(14),
  CarteiraProfNumeroSe varchar(20), CarteiraProfDataExpe varchar(8), RgNumero varchar(20), RgDataEmissao varchar(8),
  RgOrgaoEmissor varchar(10), RgUf varchar(2), EnderecoCep varchar(8), EnderecoTipoLogradou varchar(10), EnderecoNomeLogradou varchar(100),
  EnderecoNumero varchar(10), EnderecoComplemento varchar(60), EnderecoBairro varchar(60), EnderecoMunicipio varchar(60),
  EnderecoUf varchar(2), FuncaoDescricao varchar(60), TelefoneDDD varchar(4), TelefoneNumero varchar(10), CelularDDD varchar(4),
  CelularNumero varchar(10), Sexo varchar(1), SalarioBaseAtual numeric(12,2), Condicao varchar(2), HorasBaseMes varchar(6),
  AdmissaoCodigoSindic varchar(10));
CREATE TABLE IF NOT EXISTS cproemp50folha.folGpsFuncCompl(EmpresaCodigo varchar(10), FuncionarioCodigo varchar(10), NascimentoUF varchar(2),
  ResidExtCodigoPais varchar(3), JornadaCodigo varchar(10));

CREATE SCHEMA IF NOT EXISTS cbelvevik;
CREATE TABLE IF NOT EXISTS cbelvevik.proope(codigo varchar(10), nome varchar(150), senha_1 varchar(50));
CREATE TABLE IF NOT EXISTS cbelvevik.proopecpl(codigo varchar(10), conta_email varchar(100));
