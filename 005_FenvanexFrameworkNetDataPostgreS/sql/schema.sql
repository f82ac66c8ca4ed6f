-- Schéma PostgreSQL du dépôt DbAppRepositoryPostgres (tables app_*).
-- Les colonnes chiffrées (user_name, email, security_identifier...) contiennent du base64 : text.
-- Horodatages écrits en UTC (jetons, verrouillage) : timestamptz ; heure locale (audit, fichiers) : timestamp.

CREATE TABLE app_user (
    id                     serial PRIMARY KEY,
    first_name             text,
    last_name              text,
    email                  text,
    primary_hex_color      text,
    security_identifier    text,
    user_name              text,
    password_hash          text,
    is_active              boolean NOT NULL DEFAULT true,
    locked_out_ts          timestamptz,
    login_failed_attempts  integer NOT NULL DEFAULT 0,
    must_change_password   boolean NOT NULL DEFAULT false
);

CREATE TABLE app_user_group (
    id             serial PRIMARY KEY,
    name           text,
    description    text,
    access_rights  bigint,
    is_active      boolean NOT NULL DEFAULT true
);

CREATE TABLE app_company (
    id                              serial PRIMARY KEY,
    company_name                    text,
    is_active                       boolean NOT NULL DEFAULT true,
    raison_sociale                  text,
    adresse                         text,
    code_postal                     text,
    ville                           text,
    code_pays                       text,
    siret                           text,
    numero_tva_intra                text,
    telephone                       text,
    email                           text,
    logo_data                       bytea,
    primary_hex_color               text,
    compta_connection_string        text,
    forme_juridique                 text,
    capital_social                  numeric,
    rcs_ville                       text,
    rm_numero                       text,
    assurance_decennale_compagnie   text,
    assurance_decennale_police      text,
    assurance_decennale_couverture  text,
    site_web                        text,
    code_ape                        text,
    tax_regime                      smallint,
    is_vat_on_debit                 boolean NOT NULL DEFAULT false,
    rtf_default_fontfamily          text,
    rtf_default_fontsize            integer,
    rtf_available_fontfamilies      text,
    rtf_limit_fontfamilies          boolean NOT NULL DEFAULT false,
    rtf_available_fontsizes         text,
    rtf_limit_fontsizes             boolean NOT NULL DEFAULT false
);

CREATE TABLE app_company_membership (
    id             serial PRIMARY KEY,
    company_id     integer NOT NULL REFERENCES app_company (id),
    user_group_id  integer NOT NULL REFERENCES app_user_group (id),
    user_id        integer NOT NULL REFERENCES app_user (id)
);

CREATE TABLE app_company_rib (
    id              serial PRIMARY KEY,
    app_company_id  integer REFERENCES app_company (id),
    name            text,
    banque          text,
    code            text,
    guichet         text,
    compte          text,
    cle             text,
    is_default      boolean NOT NULL DEFAULT true,
    is_active       boolean NOT NULL DEFAULT true,
    iban            text,
    bic_swift       text
);

CREATE TABLE app_company_report (
    app_company_id  integer NOT NULL REFERENCES app_company (id),
    report_type     smallint NOT NULL,
    report_data     bytea,
    is_active       boolean NOT NULL DEFAULT true,
    email_subject   text,
    email_body      text,
    PRIMARY KEY (app_company_id, report_type)
);

CREATE TABLE app_storage_directory (
    id          serial PRIMARY KEY,
    name        text,
    path        text,
    is_default  boolean NOT NULL DEFAULT false,
    is_active   boolean NOT NULL DEFAULT true
);

CREATE TABLE app_file (
    id                    serial PRIMARY KEY,
    storage_directory_id  integer REFERENCES app_storage_directory (id),
    size                  bigint,
    checksum              text,
    created_date          timestamp,
    extension             text,
    name                  text,
    storage_name          text,
    comment               text,
    encryption_key_size   integer
);

CREATE TABLE app_software_setting (
    id                        serial PRIMARY KEY,
    file_encryption_key_size  integer
);

CREATE TABLE app_refresh_token (
    id                 serial PRIMARY KEY,
    user_id            integer NOT NULL REFERENCES app_user (id),
    token              text NOT NULL,
    expires_at         timestamptz NOT NULL,
    created_at         timestamptz NOT NULL,
    created_by_ip      text,
    revoked_at         timestamptz,
    revoked_by_ip      text,
    replaced_by_token  text
);

CREATE TABLE app_audit_trail (
    id                bigserial PRIMARY KEY,
    user_id           integer,
    software_version  text,
    event_ts          timestamp,
    event_type        text,
    old_object        jsonb,
    new_object        jsonb,
    event_summary     text
);

CREATE TABLE app_numbering (
    id                           serial PRIMARY KEY,
    app_company_id               integer REFERENCES app_company (id),
    title                        text,
    document_type                smallint NOT NULL,
    counter_initialisation_mode  integer NOT NULL DEFAULT 0,
    number_format                text,
    fiscal_year_start_month      integer,
    is_active                    boolean NOT NULL DEFAULT true
);

-- Un compteur par numérotation et par période (début d'année, de mois ou d'exercice ; 1900-01-01 sans réinitialisation).
CREATE TABLE app_numbering_counter (
    numbering_id       integer NOT NULL REFERENCES app_numbering (id),
    period_start_date  date NOT NULL,
    counter_value      integer NOT NULL,
    PRIMARY KEY (numbering_id, period_start_date)
);

-- Premier démarrage : un répertoire de stockage par défaut (relatif au dossier de l'hôte, créé au besoin) et les réglages.
INSERT INTO app_storage_directory (name, path, is_default, is_active) VALUES ('Défaut', 'storage', true, true);
INSERT INTO app_software_setting (file_encryption_key_size) VALUES (256);
