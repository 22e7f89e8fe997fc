-- Sample for the SQL Server stand-in: a company database (run into EMPRESA with --init EMPRESA) with
-- a little company data, the PDA_ tables the handheld imports from and exports to, and in MSDB the
-- SQL Server Agent job "EMPRESA - Export to PDA - (Vendedor 01)" that fills seller 01's PDA_ rows.

-- Company data
create table Empresa (Nome nvarchar(50), Contribuinte nchar(9), CodigoECN nchar(4), DecimaisPreco smallint, DecimaisQuantidade smallint, DecimaisGeral smallint);
create table Vendedores (Vendedor nchar(2) not null primary key, Nome nvarchar(30), Armazem nchar(3));
create table Armazens (Armazem nchar(3) not null primary key, Descricao nvarchar(50));
create table Localizacoes (Armazem nchar(3) not null, Localizacao nchar(5) not null, Descricao nvarchar(50));
create table Clientes (Cliente nchar(10) not null primary key, Nome nvarchar(50));
create table Obras (Obra nchar(10) not null primary key, Descricao nvarchar(50), Cliente nchar(10), Vendedor nchar(2), DataInicio nchar(10), DataPrevista nchar(10));
create table Empregados (Empregado nchar(4) not null primary key, Nome nvarchar(50));
create table Tabelas (Tabela nvarchar(128) not null, Codigo nvarchar(5) not null, Descricao nvarchar(50));
create table Produtos (Codigo nchar(15) not null primary key, Descricao nvarchar(50), Situacao nchar(1), Unidade nchar(3),
  IvaIncluido nchar(1), TaxaIva money, PrecoVenda1 money, PrecoVenda2 money, PrecoVenda3 money, PrecoVenda4 money,
  UltPrecoCusto money, UltPrecoCompra money, PrecoMedioCusto money, Desconto1 money, Desconto2 money, Desconto3 money,
  Lote nchar(1), QtyConverteEtiquetas money, Grupo nchar(3), Familia nchar(3), SubFamilia nchar(3), TipoProduto nchar(1),
  Fornecedor nchar(10), Referencia nchar(10), Modelo nchar(10), Cor nchar(10), Tamanho nchar(5), Comprimento nchar(5),
  Estacao nchar(1), Sexo nchar(1));
create table Existencias (Produto nchar(15) not null, Armazem nchar(3) not null, Localizacao nchar(5), Lote nchar(10),
  DataFabrico nchar(10), DataValidade nchar(10), Quantidade money);

insert into Empresa values (N'Construções Exemplo, Lda', N'500000000', N'0002', 2, 3, 2);
insert into Vendedores values (N'01', N'Ana Sousa', N'A01');
insert into Vendedores values (N'02', N'Rui Matos', N'A02');
insert into Armazens values (N'A01', N'Armazém Central');
insert into Armazens values (N'A02', N'Armazém Norte');
insert into Localizacoes values (N'A01', N'L1', N'Corredor 1');
insert into Localizacoes values (N'A01', N'L2', N'Corredor 2');
insert into Localizacoes values (N'A02', N'N1', N'Estante 1');
insert into Clientes values (N'C001', N'Câmara Municipal');
insert into Clientes values (N'C002', N'Hotel Atlântico');
insert into Obras values (N'OB001', N'Escola Primária - Cobertura', N'C001', N'01', N'2024-01-08', N'2024-06-28');
insert into Obras values (N'OB002', N'Hotel - Remodelação Piso 2', N'C002', N'01', N'2024-03-04', N'2024-09-30');
insert into Obras values (N'OB003', N'Pavilhão Norte', N'C001', N'02', N'2024-02-01', N'2024-12-20');
insert into Empregados values (N'E01', N'João Pereira');
insert into Empregados values (N'E02', N'Maria Santos');
insert into Empregados values (N'E03', N'Carlos Lopes');
insert into Tabelas values (N'GrupoPro', N'G1', N'Materiais');
insert into Tabelas values (N'GrupoPro', N'G2', N'Ferramentas');
insert into Tabelas values (N'FamPro', N'F1', N'Cimentos');
insert into Tabelas values (N'FamPro', N'F2', N'Manuais');
insert into Tabelas values (N'SubFamPro', N'S1', N'Sacos');
insert into Tabelas values (N'SubFamPro', N'S2', N'Corte');
-- P001 has VAT in its prices (IvaIncluido 1), P002 and P003 do not (IvaIncluido 0).
insert into Produtos values (N'P001', N'Cimento 25kg', N'A', N'UN', N'1', 23, 12.30, 11.07, 9.84, 8.61, 6.50, 6.40, 6.45, 5, 0, 0,
  N'N', 1, N'G1', N'F1', N'S1', N'M', N'F0001', N'CIM25', N'STD', N'CINZA', N'25', N'', N'', N'');
insert into Produtos values (N'P002', N'Martelo', N'A', N'UN', N'0', 23, 10.00, 9.50, 9.00, 8.50, 4.20, 4.10, 4.15, 0, 0, 0,
  N'N', 1, N'G2', N'F2', N'S2', N'M', N'F0002', N'MART', N'M500', N'PRETO', N'500G', N'30', N'', N'');
insert into Produtos values (N'P003', N'Areia fina (m3)', N'A', N'M3', N'0', 6, 25.00, 24.00, 23.00, 22.00, 15.00, 14.80, 14.90, 2.5, 0, 0,
  N'S', 1, N'G1', N'F1', N'S1', N'M', N'F0001', N'AREIA', N'FINA', N'', N'', N'', N'', N'');
insert into Existencias values (N'P001', N'A01', N'L1', N'', N'', N'', 120);
insert into Existencias values (N'P002', N'A01', N'L2', N'', N'', N'', 15);
insert into Existencias values (N'P003', N'A01', N'L1', N'LT2401', N'2024-01-15', N'2026-01-15', 8.5);
insert into Existencias values (N'P001', N'A02', N'N1', N'', N'', N'', 40);

-- Tables the handheld imports (filtered by vendedor)
create table PDA_Config (vendedor nchar(2) not null, NomeEmpresa nvarchar(50), Armazem nchar(3), VendedorDescricao nvarchar(30),
  DecimaisPreco smallint, DecimaisQuantidade smallint, DecimaisGeral smallint, Fornecedor_Contribuinte nchar(9),
  Fornecedor_CodigoECN nchar(4), DataExportacao datetime null default (getdate()));
create table PDA_Obras (vendedor nchar(2) not null, ObraNumero nchar(10), ObraDescricao nvarchar(50), Cliente nchar(10),
  ClienteDescricao nvarchar(50), ObraDataInicio nchar(10), ObraDataPrevista nchar(10));
create table PDA_ObrasEmpregados (vendedor nchar(2) not null, Empregado nchar(4), Descricao nvarchar(50));
create table PDA_ProdutosInventario (vendedor nchar(2) not null, Grupo nchar(3), Familia nchar(3), SubFamilia nchar(3),
  TipoProduto nchar(1), Produto nchar(15), ProdutoDescricao nvarchar(50), Armazem nchar(3), Localizacao nchar(5), Lote nchar(10),
  Estacao nchar(1), Sexo nchar(1), Referencia nchar(10), Modelo nchar(10), Cor nchar(10), Tamanho nchar(5), Comprimento nchar(5),
  Fornecedor nchar(10));
create table PDA_ProdutosInventarioTabelas (vendedor nchar(2) not null, Tabela nvarchar(128), Codigo nvarchar(5), Descricao nvarchar(50));
create table PDA_TransferenciasTabelas (vendedor nchar(2) not null, Tabela nvarchar(128), Codigo nvarchar(10), Descricao nvarchar(50));
create table PDA_Produtos (vendedor nchar(2) not null, Codigo nchar(15), Descricao nvarchar(50), Situacao nchar(1), Unidade nchar(3),
  IvaIncluido nchar(1), TaxaIva money, PrecoVenda1 money, PrecoVenda2 money, PrecoVenda3 money, PrecoVenda4 money,
  UltPrecoCusto money, UltPrecoCompra money, PrecoMedioCusto money, Desconto1 money, Desconto2 money, Desconto3 money,
  Lote nchar(1), Existencia money, QtyConverteEtiquetas money);
create table PDA_ArmazensExistencia (vendedor nchar(2) not null, Produto nchar(15), Armazem nchar(3), Localizacao nchar(5),
  Lote nchar(10), DataFabrico nchar(10), DataValidade nchar(10), Existencia money);

-- Tables the handheld exports to
create table PDA_ObrasRecolhas (NumRegisto int identity (1,1) not null, vendedor varchar(2) not null, ObraNumero varchar(10),
  Empregado varchar(4), Data varchar(10), Entrada varchar(5), Saida varchar(5), Observa text, Quantidade money,
  Guid nchar(40) not null unique, DataRecolha datetime null default (getdate()));
create table PDA_ProdutosInventarioRecolha (NumRegisto int identity (1,1) not null, vendedor varchar(2) not null, Quantidade money,
  Produto nchar(15) not null, Armazem nchar(3), Localizacao nchar(5), Lote nchar(10), Estacao nchar(1), Sexo nchar(1),
  Referencia nchar(10), Modelo nchar(10), Cor nchar(10), Tamanho nchar(5), Comprimento nchar(5), Fornecedor nchar(10),
  DataRecolha datetime null default (getdate()));
create table PDA_TransferenciasArmazens (NumRegisto int identity (1,1) not null, vendedor varchar(2) not null, Data varchar(10),
  Quantidade money, Produto varchar(15) not null, ArmazemOrigem varchar(3), LocalizacaoOrigem varchar(5), ArmazemDestino varchar(3),
  LocalizacaoDestino varchar(5), Lote varchar(10), DataRecolha datetime null default (getdate()));
go

use MSDB
go
-- The seller's export job. PDA_Config is filled last: the handheld waits for it before reading the rest.
insert into sysjobsteps (job_name, step_id, database_name, command) values (N'EMPRESA - Export to PDA - (Vendedor 01)', 1, N'EMPRESA', N'
delete from PDA_Obras where vendedor = ''01'';
insert into PDA_Obras (vendedor, ObraNumero, ObraDescricao, Cliente, ClienteDescricao, ObraDataInicio, ObraDataPrevista)
  select ''01'', o.Obra, o.Descricao, o.Cliente, c.Nome, o.DataInicio, o.DataPrevista
  from Obras o inner join Clientes c on c.Cliente = o.Cliente where o.Vendedor = ''01'';
delete from PDA_ObrasEmpregados where vendedor = ''01'';
insert into PDA_ObrasEmpregados (vendedor, Empregado, Descricao) select ''01'', Empregado, Nome from Empregados;');
insert into sysjobsteps (job_name, step_id, database_name, command) values (N'EMPRESA - Export to PDA - (Vendedor 01)', 2, N'EMPRESA', N'
delete from PDA_ProdutosInventario where vendedor = ''01'';
insert into PDA_ProdutosInventario (vendedor, Grupo, Familia, SubFamilia, TipoProduto, Produto, ProdutoDescricao, Armazem, Localizacao,
  Lote, Estacao, Sexo, Referencia, Modelo, Cor, Tamanho, Comprimento, Fornecedor)
  select ''01'', p.Grupo, p.Familia, p.SubFamilia, p.TipoProduto, p.Codigo, p.Descricao, e.Armazem, e.Localizacao,
    e.Lote, p.Estacao, p.Sexo, p.Referencia, p.Modelo, p.Cor, p.Tamanho, p.Comprimento, p.Fornecedor
  from Existencias e inner join Produtos p on p.Codigo = e.Produto
  inner join Vendedores v on v.Armazem = e.Armazem where v.Vendedor = ''01'';
delete from PDA_ProdutosInventarioTabelas where vendedor = ''01'';
insert into PDA_ProdutosInventarioTabelas (vendedor, Tabela, Codigo, Descricao) select ''01'', ''Armazens'', Armazem, Descricao from Armazens;
insert into PDA_ProdutosInventarioTabelas (vendedor, Tabela, Codigo, Descricao)
  select ''01'', ''Localizacao'', l.Localizacao, l.Descricao from Localizacoes l inner join Vendedores v on v.Armazem = l.Armazem where v.Vendedor = ''01'';
insert into PDA_ProdutosInventarioTabelas (vendedor, Tabela, Codigo, Descricao) select ''01'', Tabela, Codigo, Descricao from Tabelas;');
insert into sysjobsteps (job_name, step_id, database_name, command) values (N'EMPRESA - Export to PDA - (Vendedor 01)', 3, N'EMPRESA', N'
delete from PDA_TransferenciasTabelas where vendedor = ''01'';
insert into PDA_TransferenciasTabelas (vendedor, Tabela, Codigo, Descricao) select ''01'', ''Armazens'', Armazem, Descricao from Armazens;
insert into PDA_TransferenciasTabelas (vendedor, Tabela, Codigo, Descricao) select ''01'', ''Localizacao'', Localizacao, Descricao from Localizacoes;
delete from PDA_Produtos where vendedor = ''01'';
insert into PDA_Produtos (vendedor, Codigo, Descricao, Situacao, Unidade, IvaIncluido, TaxaIva, PrecoVenda1, PrecoVenda2, PrecoVenda3,
  PrecoVenda4, UltPrecoCusto, UltPrecoCompra, PrecoMedioCusto, Desconto1, Desconto2, Desconto3, Lote, Existencia, QtyConverteEtiquetas)
  select ''01'', p.Codigo, p.Descricao, p.Situacao, p.Unidade, p.IvaIncluido, p.TaxaIva, p.PrecoVenda1, p.PrecoVenda2, p.PrecoVenda3,
    p.PrecoVenda4, p.UltPrecoCusto, p.UltPrecoCompra, p.PrecoMedioCusto, p.Desconto1, p.Desconto2, p.Desconto3, p.Lote,
    coalesce((select sum(e.Quantidade) from Existencias e inner join Vendedores v on v.Armazem = e.Armazem
      where e.Produto = p.Codigo and v.Vendedor = ''01''), 0), p.QtyConverteEtiquetas
  from Produtos p;
delete from PDA_ArmazensExistencia where vendedor = ''01'';
insert into PDA_ArmazensExistencia (vendedor, Produto, Armazem, Localizacao, Lote, DataFabrico, DataValidade, Existencia)
  select ''01'', Produto, Armazem, Localizacao, Lote, DataFabrico, DataValidade, Quantidade from Existencias;');
insert into sysjobsteps (job_name, step_id, database_name, command) values (N'EMPRESA - Export to PDA - (Vendedor 01)', 4, N'EMPRESA', N'
delete from PDA_Config where vendedor = ''01'';
insert into PDA_Config (vendedor, NomeEmpresa, Armazem, VendedorDescricao, DecimaisPreco, DecimaisQuantidade, DecimaisGeral,
  Fornecedor_Contribuinte, Fornecedor_CodigoECN)
  select v.Vendedor, e.Nome, v.Armazem, v.Nome, e.DecimaisPreco, e.DecimaisQuantidade, e.DecimaisGeral, e.Contribuinte, e.CodigoECN
  from Vendedores v cross join Empresa e where v.Vendedor = ''01'';');
go
