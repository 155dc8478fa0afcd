-- Schema of the subsidy application (會簽) tables with the code tables' sample rows for year 115.
CREATE TABLE tsbApply (
  tsbYear INT NOT NULL, tsbApplyNo INT NOT NULL, tsbApplyWordNum TEXT, tsbLastApplyWordNum TEXT, tsbKindNum TEXT,
  tsbMarkDate DATETIME, tsbMarkUnitNo TEXT, tsbMarkUserNo TEXT, tsbWorkUnitNo TEXT, tsbWorkUserNo TEXT,
  tsbTrustSubsidyName TEXT, tsbPlanCode TEXT, tsbMoney INT, tsbMemo TEXT, tsbTSBYear INT, tsbBgtYear INT,
  tsbBgtMonth INT, tsbBgtUnitNo TEXT, IsTransfer TEXT, tsbPassFlag TEXT, tsbPassDTime DATETIME, tsbPassUser TEXT,
  tsbCreateDTime DATETIME, tsbCreateUser TEXT, tsbModifyDTime DATETIME, tsbModifyUser TEXT,
  PRIMARY KEY (tsbYear, tsbApplyNo));

CREATE TABLE tsbApplyDtl (
  tsbYear INT NOT NULL, tsbApplyNo INT NOT NULL, tsbApplySeq INT NOT NULL, tsbBgtYear INT, tsbBgtMonth INT,
  tsbPlanCode TEXT, tsbOutlayYear INT, tsbOutlayCode TEXT, tsbBgtSourceCode TEXT, tsbAccKind TEXT, tsbBizCode TEXT,
  tsbMoney INT, tsbMoney1 INT, tsbMemo TEXT, tsbBgtDepCode TEXT, tsbMemOfLegislative TEXT,
  PRIMARY KEY (tsbYear, tsbApplyNo, tsbApplySeq));

CREATE TABLE actMain (
  acmYear INT NOT NULL, acmNo INT NOT NULL, acmKidNum TEXT, acmMonth INT, acmDay INT, acmBgtYear INT, acmBgtMonth INT,
  acmBgtUnitNo TEXT, acmWordNum TEXT, acmMarkDate DATETIME, acmMarkUnitNo TEXT, acmMarkUserNo TEXT, acmWorkUnitNo TEXT,
  acmWorkUserNo TEXT, acmMoney INT, acmMemo TEXT, acmSubMemo TEXT, acmDtlMoney INT, acmCreateDTime DATETIME,
  acmCreateUser TEXT, acmModifyDTime DATETIME, acmModifyUser TEXT, acmPassFlag TEXT, acmPassDate DATETIME,
  acmPassDTime DATETIME, acmPassUser TEXT,
  PRIMARY KEY (acmYear, acmNo));

CREATE TABLE actVisa (
  acmYear INT NOT NULL, acmNo INT NOT NULL, acvNo INT NOT NULL, acvBgtYear INT, acvBgtMonth INT, acvPlanCode TEXT,
  acvOutlayYear INT, acvOutlayCode TEXT, acvBgtSourceCode TEXT, acvAccKind TEXT, acvBizCode TEXT, acvMoney INT,
  acvMemo TEXT, acvBgtDepCode TEXT,
  PRIMARY KEY (acmYear, acmNo, acvNo));

-- 預算檔
CREATE TABLE bgtBudget (
  bgtYear INT NOT NULL, bgtPlanCode TEXT NOT NULL, bgtBgtSourceCode TEXT NOT NULL, bgtAccKind TEXT NOT NULL,
  bgtOutlayCode TEXT NOT NULL, bgtMoney INT NOT NULL,
  PRIMARY KEY (bgtYear, bgtPlanCode, bgtBgtSourceCode, bgtAccKind, bgtOutlayCode));

CREATE TABLE codPlanCode (codCodeVer INT, plnPlanCode TEXT, plnPlanName TEXT, plnLevel INT, plnLevelEnd INT);
CREATE TABLE codDepartName (dptCode TEXT PRIMARY KEY, dptName TEXT);
CREATE TABLE codOutlayCode (codCodeVer INT, oulOutlayCode TEXT, oulOutlayName TEXT, oulLevel INT, oulLevelEnd INT, oulKind TEXT);
CREATE TABLE codBgtOrigin (orgCode TEXT PRIMARY KEY, orgName TEXT);
CREATE TABLE codAccKindName (accKind TEXT PRIMARY KEY, accKindName TEXT);
CREATE TABLE codBizName (codCodeVer INT, BizCode TEXT, BizName TEXT);

-- 新增會簽時建立傳票主檔（年度、編號、文號），文號與編號由此取號
CREATE TRIGGER tsbApply_actMain AFTER INSERT ON tsbApply BEGIN
  INSERT OR IGNORE INTO actMain (acmYear, acmNo, acmWordNum) VALUES (NEW.tsbYear, NEW.tsbApplyNo, NEW.tsbApplyWordNum);
END;

-- 會簽的計畫代號取自其第一筆明細
CREATE TRIGGER tsbApplyDtl_PlanCode AFTER INSERT ON tsbApplyDtl BEGIN
  UPDATE tsbApply SET tsbPlanCode = NEW.tsbPlanCode
  WHERE tsbYear = NEW.tsbYear AND tsbApplyNo = NEW.tsbApplyNo AND tsbPlanCode IS NULL;
END;

INSERT INTO codDepartName VALUES ('0100', '秘書室'), ('0200', '會計室'), ('0300', '研究發展處');
INSERT INTO codBgtOrigin VALUES ('1', '公務預算'), ('2', '基金預算');
INSERT INTO codAccKindName VALUES ('1', '經常門'), ('2', '資本門');
INSERT INTO codBizName VALUES (115, 'B1', '一般業務'), (115, 'B2', '專案業務');
INSERT INTO codPlanCode VALUES
  (115, 'A', '一般行政', 1, 1), (115, 'A01', '行政管理', 2, 99), (115, 'A02', '資訊管理', 2, 99),
  (115, 'B', '研究發展', 1, 1), (115, 'B01', '補助計畫', 2, 99);
INSERT INTO codOutlayCode VALUES
  (115, '02', '業務費', 1, 1, '1'), (115, '0251', '委辦費', 2, 1, '1'), (115, '025101', '委託研究', 3, 99, '1'),
  (115, '025102', '委託調查', 3, 99, '2'), (115, '03', '設備及投資', 1, 1, '2'), (115, '0301', '資訊設備', 2, 99, '2'),
  (115, '04', '獎補助費', 1, 1, '1'), (115, '0410', '對地方政府之補助', 2, 1, '1'), (115, '041001', '補助縣市', 3, 99, '1'),
  (115, '0415', '對民間之捐助', 2, 1, '2'), (115, '041501', '對團體捐助', 3, 99, '2'), (115, '041502', '對個人補助', 3, 99, '3'),
  (115, '05', '債務費', 1, 99, '3');
INSERT INTO bgtBudget VALUES
  (115, 'A01', '1', '1', '025101', 500000), (115, 'A01', '1', '1', '041001', 300000), (115, 'A02', '1', '1', '041501', 200000),
  (115, 'B01', '1', '1', '041001', 1000000), (115, 'B01', '2', '2', '041502', 100000);
