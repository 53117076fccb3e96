-- Database schema of the telematics data manager (MariaDB/MySQL).
-- The server must run with lower_case_table_names=1: the given SQL mixes table-name case.
-- Load: mysql --default-character-set=utf8mb4 DBNAME < schema.sql

SET NAMES utf8mb4;

-- ===== Kernel (006): messages, sources, A1 configuration tables =====

-- ===== Data manager (007): service settings, GPS buffer, GPS data, lost ranges, procedures =====
