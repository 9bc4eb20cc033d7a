-- A small sample of shops, sale modes, printers and one saved setting.
DELETE FROM kds_salemodepropertysetting;
DELETE FROM productlevel;
DELETE FROM salemode;
DELETE FROM printers;

INSERT INTO productlevel (ProductLevelID, ProductLevelCode, ProductLevelName, IsShop, Deleted) VALUES
(1, 'HQ', 'Head Office', 0, 0),
(2, 'S01', 'Siam Square', 1, 0),
(3, 'S02', 'Chiang Mai', 1, 0),
(4, 'S03', 'Phuket', 1, 1);

INSERT INTO salemode (SaleModeID, SaleModeName, Deleted) VALUES
(1, 'Dine In', 0),
(2, 'Take Away', 0),
(3, 'Delivery', 0),
(4, 'Catering', 1);

INSERT INTO printers (PrinterID, PrinterName, Deleted) VALUES
(-1, 'None', 0),
(1, 'Kitchen', 0),
(2, 'Bar', 0),
(3, 'Old Printer', 1);

INSERT INTO kds_salemodepropertysetting VALUES (2, 1, 5, 10, 2, 1, 2, 1, 0, 1);
