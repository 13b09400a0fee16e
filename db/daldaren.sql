-- Schema of the daldaren database: the tables that the app's SQL uses, with the rows that a
-- first start needs (the firm, and the demo user's settings and staff row).
DROP TABLE IF EXISTS settingsapp, personal, trabajos, cotizacion, apuntesclientes, faclientes, invarticulos,
  unidades, fadetalleapp, medetalle, facabecera, faempresa, menu, mcantidades;

CREATE TABLE faempresa (
  id INT PRIMARY KEY,
  empresnombrevirtual VARCHAR(100) NOT NULL,
  emprestelefono VARCHAR(20) NOT NULL
);

CREATE TABLE settingsapp (
  ci VARCHAR(13) PRIMARY KEY,
  serial VARCHAR(64) NULL,
  conPrincipal VARCHAR(255) NOT NULL,
  conSecundaria VARCHAR(255) NOT NULL
);

CREATE TABLE personal (
  nomcedula VARCHAR(13) PRIMARY KEY,
  nomnombre VARCHAR(60) NOT NULL,
  nomapellido VARCHAR(60) NOT NULL,
  nomseguro VARCHAR(60) NOT NULL,
  nomactivo VARCHAR(2) NOT NULL DEFAULT 'si'
);

CREATE TABLE trabajos (
  id INT AUTO_INCREMENT PRIMARY KEY,
  nombre VARCHAR(150) NOT NULL,
  fecha DATETIME NOT NULL,
  ubicacion VARCHAR(255) NOT NULL,
  descripcion TEXT NOT NULL,
  materiales TEXT NOT NULL,
  observaciones TEXT NOT NULL,
  observaciones2 TEXT NOT NULL DEFAULT 'SIN OBSERVACIONES INTERNAS',
  estado TINYINT(1) NOT NULL DEFAULT 0,
  firma LONGTEXT NULL,
  nombrefirma VARCHAR(100) NOT NULL DEFAULT '',
  horae TIME NOT NULL,
  horas TIME NOT NULL,
  fotoresponsabilidad LONGBLOB NULL,
  foto1 LONGBLOB NULL, foto2 LONGBLOB NULL, foto3 LONGBLOB NULL, foto4 LONGBLOB NULL, foto5 LONGBLOB NULL,
  ci VARCHAR(13) NOT NULL
);

CREATE TABLE cotizacion (
  id INT AUTO_INCREMENT PRIMARY KEY,
  nombre VARCHAR(150) NOT NULL,
  fecha DATETIME NOT NULL,
  ubicacion VARCHAR(255) NOT NULL,
  detalle TEXT NOT NULL,
  whatsapp VARCHAR(10) NOT NULL,
  estado TINYINT(1) NOT NULL DEFAULT 0,
  foto1 LONGBLOB NULL, foto2 LONGBLOB NULL, foto3 LONGBLOB NULL,
  foto4 LONGBLOB NULL, foto5 LONGBLOB NULL, foto6 LONGBLOB NULL,
  ci VARCHAR(13) NOT NULL
);

CREATE TABLE apuntesclientes (
  id INT AUTO_INCREMENT PRIMARY KEY,
  nombre VARCHAR(150) NOT NULL UNIQUE,
  detalle TEXT NULL,
  fechacreacion DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  fechamodificacion DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  archivo1 LONGBLOB NULL, archivo2 LONGBLOB NULL, archivo3 LONGBLOB NULL, archivo4 LONGBLOB NULL, archivo5 LONGBLOB NULL
);

CREATE TABLE faclientes (
  facicli VARCHAR(13) PRIMARY KEY,
  fanombre VARCHAR(150) NOT NULL,
  fadireccion VARCHAR(255) NOT NULL,
  facorreo VARCHAR(150) NOT NULL,
  faciudad VARCHAR(60) NOT NULL,
  fatipoid VARCHAR(2) NOT NULL,
  fatelefono VARCHAR(20) NOT NULL
);

CREATE TABLE unidades (
  nombre VARCHAR(30) PRIMARY KEY,
  unidad1 VARCHAR(30) NOT NULL,
  unidad2 VARCHAR(30) NOT NULL
);

CREATE TABLE invarticulos (
  codart VARCHAR(30) PRIMARY KEY,
  descripcion VARCHAR(150) NOT NULL,
  precio DOUBLE NOT NULL DEFAULT 0,
  tipo VARCHAR(2) NOT NULL DEFAULT 'NO',
  existencia DOUBLE NOT NULL DEFAULT 0,
  stock DOUBLE NOT NULL DEFAULT 0,
  inventario INT NOT NULL DEFAULT 2,
  unidad VARCHAR(30) NOT NULL DEFAULT 'unidad',
  codigounidad VARCHAR(30) NULL,
  descripcionunidad VARCHAR(150) NULL,
  pvpunidad DOUBLE NOT NULL DEFAULT 0,
  descuento DOUBLE NOT NULL DEFAULT 0,
  categoria VARCHAR(30) NULL
);

CREATE TABLE fadetalleapp (
  id INT AUTO_INCREMENT PRIMARY KEY,
  codigo VARCHAR(30) NOT NULL,
  descripcion VARCHAR(150) NOT NULL,
  cantidad DOUBLE NOT NULL,
  valor DOUBLE NOT NULL,
  total DOUBLE NOT NULL,
  descuento DOUBLE NOT NULL DEFAULT 0,
  ci VARCHAR(13) NOT NULL,
  tipoinv VARCHAR(20) NOT NULL,
  iva0 VARCHAR(2) NOT NULL
);

CREATE TABLE medetalle (
  id INT AUTO_INCREMENT PRIMARY KEY,
  medid INT NOT NULL,
  medcodart VARCHAR(30) NOT NULL,
  meddescripcion VARCHAR(150) NOT NULL,
  medcantidad DOUBLE NOT NULL,
  medsubtotal DOUBLE NOT NULL,
  medvalor DOUBLE NOT NULL,
  medtipo VARCHAR(2) NOT NULL,
  medobservacion VARCHAR(255) NOT NULL DEFAULT ''
);

CREATE TABLE facabecera (
  fanumero INT PRIMARY KEY,
  fafecha DATETIME NOT NULL,
  fatotal DOUBLE NOT NULL,
  faci VARCHAR(13) NOT NULL,
  claveacceso VARCHAR(49) NOT NULL DEFAULT ''
);

CREATE TABLE menu (
  codigo VARCHAR(30) PRIMARY KEY,
  descripcion VARCHAR(150) NOT NULL,
  pvp DOUBLE NOT NULL,
  botonapp VARCHAR(4) NOT NULL,
  nboton VARCHAR(30) NOT NULL,
  iva0 VARCHAR(2) NOT NULL,
  habilitado VARCHAR(2) NOT NULL DEFAULT 'SI'
);

CREATE TABLE mcantidades (
  id INT AUTO_INCREMENT PRIMARY KEY,
  codigoinv VARCHAR(30) NOT NULL,
  codigomenu VARCHAR(30) NOT NULL,
  cantidad DOUBLE NOT NULL
);

INSERT INTO faempresa VALUES (1, 'DALDAREN', '593990000000');
INSERT INTO personal VALUES ('0102030405', 'Demo', 'Usuario', 'demo123', 'si');
INSERT INTO settingsapp VALUES ('0102030405', NULL,
  'Server=127.0.0.1;Database=daldaren;Uid=app;Pwd=<password>;port=3306',
  'Server=127.0.0.1;Database=daldaren;Uid=app;Pwd=<password>;port=3306');
