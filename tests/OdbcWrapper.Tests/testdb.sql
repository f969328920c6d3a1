-- The test database: two tables joined by a foreign key, a view and a second schema.
CREATE TABLE customers (id integer PRIMARY KEY, name varchar(50));
CREATE TABLE orders (id integer PRIMARY KEY, customer_id integer REFERENCES customers (id), placed date);
CREATE VIEW customer_orders AS SELECT c.name, o.placed FROM customers c JOIN orders o ON o.customer_id = c.id;
CREATE SCHEMA archive;
CREATE TABLE archive.old_orders (id integer PRIMARY KEY);
