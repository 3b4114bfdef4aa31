-- Stands in for the company's server (its SQL Server and the log upload address); it is not the real one.
-- Loaded into a fresh SQLite file each time the stand-in starts.
CREATE TABLE Usuarios (IDUsuario INTEGER PRIMARY KEY, Usuario TEXT, Password TEXT, IDPuesto INTEGER, NomApe TEXT);
CREATE TABLE Configuraciones (CLAVE TEXT PRIMARY KEY, VALOR TEXT);
CREATE TABLE PVs (IDPV INTEGER PRIMARY KEY, PV TEXT, IDSuperior INTEGER, IDUsuario INTEGER);
CREATE TABLE Ciclos (IDCiclo INTEGER PRIMARY KEY, Ciclo TEXT);
CREATE TABLE Productos (IDProducto INTEGER PRIMARY KEY, Producto TEXT, RequeridosPromo TEXT, OpcionalesPromo TEXT);
CREATE TABLE Ventas (IDVenta INTEGER PRIMARY KEY AUTOINCREMENT, VersionApp TEXT,
  IDPV INTEGER, IDUsuario INTEGER, IDSuperior INTEGER, FechaVenta TEXT, IDProducto INTEGER,
  IDEstadoContrato INTEGER, IDEstadoCybenoSL INTEGER, FechaIngreso TEXT, FechaIncidencia TEXT,
  FechaCancelado TEXT, FechaEnvioSiglo TEXT, FechaRecepcionContrato TEXT, FechaEstadoFinal TEXT,
  RUTCliente TEXT, NombreCliente TEXT, TlfContactoCliente TEXT, Direccion TEXT, Comuna TEXT,
  Acreditacion TEXT, FechaNacimiento TEXT, FechaVenciCedula TEXT, PreChequeo TEXT, IDCiclo INTEGER,
  [Plan] TEXT, ValorPlan TEXT, IMEI TEXT, Equipo TEXT, ValorIMEI TEXT, SIM TEXT, ValorSIM TEXT,
  KIT TEXT, IMEIKIT TEXT, CATTributaria TEXT, CODEvaluacion TEXT, CODContrato TEXT, CODCliente TEXT,
  CODVenta TEXT, CiaDonante TEXT, IDPortabilidad INTEGER, CODCap TEXT, MantieneNum TEXT,
  NumAbonado TEXT, NumBaja TEXT, Observaciones TEXT, IDCATTributaria INTEGER, IDEstadoCybeno INTEGER,
  IDEstadoVisadoReg INTEGER, ObservacionesMS TEXT);
CREATE TABLE GCMDevices (IDUsuario INTEGER, RegistrationId TEXT);

CREATE VIEW View_AND_Usuarios AS
  SELECT IDUsuario, Usuario, Password, IDPuesto, NomApe,
         strftime('%Y-%m-%d %H:%M:%f', 'now') AS FechaServer
  FROM Usuarios;
CREATE VIEW View_Configuraciones AS SELECT CLAVE, VALOR FROM Configuraciones;
CREATE VIEW View_AND_PVs AS SELECT IDPV, PV, IDSuperior, IDUsuario FROM PVs;
CREATE VIEW View_AND_Ciclos AS SELECT IDCiclo, Ciclo FROM Ciclos;
CREATE VIEW View_AND_Productos AS SELECT IDProducto, Producto, RequeridosPromo, OpcionalesPromo FROM Productos;

INSERT INTO Usuarios VALUES (1, 'vendedor1', 'clave1', 1, 'Juan Pérez'),
  (2, 'vendedor2', 'clave2', 1, 'María Soto');
INSERT INTO Configuraciones VALUES ('MaxDescuadreMinutos', '10'),
  ('DiferenciaHorasGMT', '0'),
  ('MinDiasTramitadas', '7');
INSERT INTO PVs VALUES (10, 'Tienda Centro', 100, 1),
  (11, 'Mall Plaza Oeste', 100, 1),
  (12, 'Kiosko Estación', 101, 1),
  (20, 'Tienda Norte', 200, 2);
INSERT INTO Ciclos VALUES (1, 'Ciclo 1 - Día 5'),
  (2, 'Ciclo 2 - Día 15'),
  (3, 'Ciclo 3 - Día 25');
INSERT INTO Productos VALUES (1, 'Alta Prepago', 'NombreCliente;RUTCliente;TlfContactoCliente;IMEI', 'Direccion;Comuna;Observaciones'),
  (2, 'Portabilidad Plan', 'NombreCliente;RUTCliente;FechaNacimiento;IDCiclo;IMEI;ValorPlan;MantieneNum', 'KIT;IMEIKIT;SIM;ValorSIM;ValorIMEI;FechaVenciCedula;CiaDonante;Observaciones'),
  (3, 'Solo SIM', 'NombreCliente;SIM', NULL);
