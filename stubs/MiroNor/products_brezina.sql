-- MiroNor paint-line database (PostgreSQL): the one table the KTL connector writes
-- (KTLPostGreSQLFunctions.InsertTripletToMiroNor) and reads (GetLatestPostGreSQLInserts).
-- Columns and types follow the Triplet values the connector binds; rows are carriers of up to three roofs.
CREATE TABLE IF NOT EXISTS products_brezina (
    id serial PRIMARY KEY,
    sap_id_1 integer, koda_1 integer, material_1 integer, kolicina_1 numeric(10, 3), enota_teze_1 varchar(6), povrsina_1 numeric(10, 3), enota_povrsine_1 varchar(6),
    sap_id_2 integer, koda_2 integer, material_2 integer, kolicina_2 numeric(10, 3), enota_teze_2 varchar(6), povrsina_2 numeric(10, 3), enota_povrsine_2 varchar(6),
    sap_id_3 integer, koda_3 integer, material_3 integer, kolicina_3 numeric(10, 3), enota_teze_3 varchar(6), povrsina_3 numeric(10, 3), enota_povrsine_3 varchar(6),
    ktl_lakiranje boolean,
    program integer,
    jedkanje boolean,
    razmascevanje_1 boolean,
    razmascevanje_2 boolean,
    ultrazvok_2 boolean,
    ultrazvok_3 boolean,
    ultrazvok_9 boolean,
    izpihovanje boolean,
    ktl_sobe boolean,
    ktl_pocasen_spust boolean,
    cas_odcejanja boolean,
    hitrost_horiz_pomika boolean,
    ktl_oscilacija boolean,
    susenje_bypass boolean,
    susenje integer,
    enota_susenja varchar(2),
    robot boolean,
    rfid_reader_nr integer,
    tip_roofa integer,
    inserted timestamp NOT NULL DEFAULT now()
);
