#!/usr/bin/env bash
# README example of the EContador Sender, run while it runs: makes rows pending for each of its seven jobs in the
# Pervasive stand-in (database belvevikecont), queues what the two download jobs fetch from the eContador stand-in
# (127.0.0.1:5091), then shows what the stand-in received and how the rows came back.
set -euo pipefail
export PGPASSWORD=belvevikecont
sql() { psql -h 127.0.0.1 -p 5432 -U belvevikecont -d belvevikecont -v ON_ERROR_STOP=1 -qAt -F' ' "$@"; }
web() { curl -sf -X POST "http://127.0.0.1:5091/_stub/$1" -d "$2" >/dev/null; }
web reset '[]'
sql <<'EOF'
TRUNCATE clienteconfig, proempconfig, empresa, usuario, permissaoemp, funcionarios, contratos, eventos, ferias, previsaoferias,
  notificacaorescisao, motivodesligamento, integracaolog, comunicacaolog, documento, parametrosdoc, tipodocumento, extensao, sistema,
  titulodocumento, cproemp50.prg_empresa_btr, cproemp50.prg_uf, cproemp50.prg_cnae2007, cproemp50folha.folgpsfuncionario,
  cproemp50folha.folgpsfunccompl, cbelvevik.proope, cbelvevik.proopecpl RESTART IDENTITY;
INSERT INTO clienteconfig(codigocliente, codigocrm, cnpj) VALUES (77, 4321, 12345678000199);
INSERT INTO proempconfig(proemp, endereco, enderecologicoproemp, enderecologicobelvevikwin, belvevikwin)
  VALUES ('CPROEMP50', 'C:\PROEMP50', 'proemp50', 'belvevikwin', 'C:\BELVEVIK');
INSERT INTO cproemp50.prg_uf VALUES ('SP', '35');
INSERT INTO cproemp50.prg_cnae2007 VALUES ('6920601', 'Atividades de contabilidade');
INSERT INTO cproemp50.prg_empresa_btr VALUES ('0001', 'Padaria Boa Massa Ltda', 'SP', 'Boa Massa', '11222333000181', 'contato@boamassa.com.br',
  '123456', '998877', '01310100', 'S', 'Av', 'Paulista', '1000', 'sala 2', 'Bela Vista', '6920601', '11', '33334444', '1', 'J', '50308');
INSERT INTO cbelvevik.proope VALUES ('OP1', 'Maria Contadora', 'senha1');
INSERT INTO cbelvevik.proopecpl VALUES ('OP1', 'maria@boamassa.com.br');
-- cadastros básicos: a company and its user to include (the other jobs need the company known to the eContador)
INSERT INTO empresa(codigo, integracaocomandoid, situacaoid) VALUES ('0001', 1, 0);
INSERT INTO usuario(codigo, integracaocomandoid, situacaoid) VALUES ('OP1', 1, 0);
INSERT INTO permissaoemp VALUES (1, '0001');
EOF
sleep 3
echo '%PDF guia DARF' > /tmp/guia-darf.pdf
sql <<'EOF'
-- documentos: a DARF file to upload (deleted once sent)
INSERT INTO documento(identificacao, empresaid, integracaocomandoid, situacaoid) VALUES ('DARF 07/2026', 1, 1, 0);
INSERT INTO parametrosdoc VALUES (1, 'DARF', 'Guia do IRRF', 1, '/tmp/guia-darf.pdf', 'guia', 1, '2026-08-20', '150,00', 1, 'OP1',
  'folha.exe', '2026-07-01', 'pagar em dia', '123', '0561', '2026-07-01', 1);
INSERT INTO tipodocumento VALUES (1, 'Guias'); INSERT INTO extensao VALUES (1, 'pdf');
INSERT INTO sistema VALUES (1, 'Folha'); INSERT INTO titulodocumento VALUES (1, 'DARF');
-- eventos da folha
INSERT INTO eventos(codigo, descricao, complemento, observacao, tipounidade, tiponatureza, tipo, ativo, statusintegradorid, integracaocomandoid)
  VALUES ('0150', 'Horas extras 50%', '', 'sobre o salário', 1, 2, 1, 1, 0, 1);
-- funcionários and contratos
INSERT INTO funcionarios(empresacodigo, funcionariocodigo, integracaocomandoid, situacaoid) VALUES ('0001', '00123', 1, 0);
INSERT INTO cproemp50folha.folgpsfuncionario(empresacodigo, funcionariocodigo, divisaorh, admissaodata, nascimentodata, cpfnumero,
  funcionarionome, condicao, horasbasemes) VALUES ('0001', '00123', '001002003', '20200302', '19900115', '12345678909', 'João da Silva', '0', '220');
INSERT INTO cproemp50folha.folgpsfunccompl VALUES ('0001', '00123', 'SP', '', 'J01');
INSERT INTO contratos(empresacodigo, funcionariocodigo, tipodecontrato, vencimento, prorrogacao, integracaocomandoid, situacaoid)
  VALUES ('0001', '00123', 1, '2020-04-01', '2020-05-31', 1, 0);
-- previsão de férias to send (command 6, Enviar)
INSERT INTO previsaoferias(empresacodigo, funcionariocodigo, peraquisitivoinicio, peraquisitivofim, datavencimento, dataconcessao,
  integracaocomandoid, situacaoid) VALUES ('0001', '00123', '2025-03-02', '2026-03-01', '2026-03-01', '2027-01-31', 6, 0);
-- notificação de rescisão: the reason code of termination type 2
INSERT INTO motivodesligamento VALUES (31, 2);
EOF
web notificacoes-rescisao "[{empresaExternoId:'0001', funcionarioExternoId:'00123', documento:'https://econtador/aviso.pdf',
  tipoAvisoPrevio:'Indenizado', emissor:'Empregador', solicitacao:'2026-11-30T10:00:00', simulacao:false, tipoDesligamentoId:2}]"
web agendamentos-ferias "[{id:5501, de:'2026-12-01T00:00:00', ate:'2026-12-30T00:00:00', adiantamentodecimoterceiro:true, abonodias:0,
  anotacoes:'férias de fim de ano', observacoes:'', empresa:{externoid:'0001'}, funcionario:{externoid:'00123'}}]"
sleep 12
# agendamento de férias: the downloaded booking, confirmed in the payroll, goes back in the next cycle
sql -c "UPDATE ferias SET integracaocomandoid = 1"
sleep 12
curl -s http://127.0.0.1:5091/_stub/received | grep -o '"path": "[^"]*"' | sort | uniq -c
for t in empresa usuario documento funcionarios contratos previsaoferias; do echo "$t (comando situação): $(sql -c "SELECT integracaocomandoid, situacaoid FROM $t")"; done
echo "eventos (comando status): $(sql -c "SELECT integracaocomandoid, statusintegradorid FROM eventos")"
echo "ferias (id comando status): $(sql -c "SELECT feriasintegradorid, integracaocomandoid, statusintegradorid FROM ferias")"
echo "notificacaorescisao (funcionário motivo status): $(sql -c "SELECT funcionariocodigo, tipodesligamento, statusnotificacao FROM notificacaorescisao")"
