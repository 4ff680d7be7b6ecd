-- The database of Program: the report definition tables that Report.aspx reads, and the example data behind two
-- reports (1: invoices by customer, 2: one customer's invoices, opened from report 1's customer links).
drop database if exists program;
create database program;
create user if not exists 'program'@'localhost' identified by 'program';
grant all on program.* to 'program'@'localhost';
use program;

-- URL arguments of Report.aspx and the screen variables they fill.
create table web_page_argument_variable_list (
  wpavl_id int primary key,
  wpavl_url_argument_name varchar(50) not null,
  wpavl_code_variable_name varchar(50) not null,
  wpavl_data_type varchar(20) not null
);

-- A report: its SQL ($variable puts in a screen variable), titles, the field its group rows go by, and the PDF's
-- header cell row (colspan~caption, ...).
create table web_report_header (
  wrh_id int primary key,
  wrh_name varchar(100) not null,
  wrh_subtitle varchar(200) not null default '',
  wrh_tab_title varchar(100) not null default '',
  wrh_query text not null,
  wrh_group_field varchar(50) not null default '',
  wrh_header_cell_setting varchar(200) not null default ''
);

-- Filter controls (type ddl or dtp), in rows; a ddl's items come from wrf_script.
create table web_report_filter (
  wrf_id int primary key,
  wrf_wrh_id int not null,
  wrf_row int not null,
  wrf_caption varchar(50) not null default '',
  wrf_type varchar(10) not null,
  wrf_script text not null,
  wrf_display_field_name varchar(50) not null default '',
  wrf_value_field_name varchar(50) not null default '',
  wrf_local_variable_name varchar(50) not null,
  wrf_control_width int not null,
  wrf_suffics_space_count int not null default 0
);

-- The columns of a report.
create table web_report_detail (
  wrd_id int primary key,
  wrd_wrh_id int not null,
  wrd_field_name varchar(50) not null,
  wrd_caption varchar(50) not null,
  wrd_field_datatype varchar(20) not null,
  wrd_column_width int not null,
  wrd_display_order int not null,
  wrd_visible boolean not null default 1,
  wrd_hide_empty_zero boolean not null default 0,
  wrd_currency_symbol boolean not null default 0,
  wrd_use_roundoff boolean not null default 0,
  wrd_roundoff_decimal int not null default 0,
  wrd_total_caption varchar(50) not null default ''
);

-- A linked column (wlr_wrd_id) opens report wlr_link_wrh_id, its variable wlr_variable_name taken from the row's field.
create table web_link_report (
  wlr_id int primary key,
  wlr_wrh_id int not null,
  wlr_wrd_id int not null,
  wlr_link_wrh_id int not null,
  wlr_variable_name varchar(50) not null,
  wlr_field_name varchar(50) not null
);

-- The header row above the column headers, each caption over wcgh_column_span_count columns.
create table web_column_group_header (
  wcgh_id int primary key,
  wcgh_wrh_id int not null,
  wcgh_caption varchar(50) not null,
  wcgh_column_span_count int not null,
  wcgh_order int not null
);

-- Colours and fonts of the grid's parts (see GridProperties); kind CS rows are conditional styles.
create table web_grid_properties (
  wgp_id int primary key,
  wgp_wrh_id int not null,
  wgp_kind varchar(10) not null,
  wgp_ref_id int not null default 0,
  wgp_fore_color varchar(20) not null default '',
  wgp_back_color varchar(20) not null default '',
  wgp_font_bold boolean not null default 0,
  wgp_font_italic boolean not null default 0,
  wgp_font_strikeout boolean not null default 0,
  wgp_tooltip varchar(100) not null default '',
  wgp_blink int not null default 0
);

-- A data cell of wcs_field_name takes the style wcs_wgp_id where its row meets wcs_condition (a DataTable expression).
create table web_conditional_style (
  wcs_id int primary key,
  wcs_wrh_id int not null,
  wcs_field_name varchar(50) not null,
  wcs_condition varchar(200) not null,
  wcs_wgp_id int not null
);

create table company (
  company_id int primary key,
  company_name varchar(100) not null
);

create table customer (
  customer_id int primary key,
  customer_name varchar(100) not null
);

create table invoice (
  invoice_id int primary key,
  company_id int not null,
  customer_id int not null,
  invoice_no varchar(20) not null,
  invoice_date date not null,
  amount decimal(12,3) not null,
  discount decimal(12,2) default 0,
  remarks varchar(100) not null default ''
);

insert into web_page_argument_variable_list values
  (1, 'ReportId', 'ReportId', 'integer'),
  (2, 'CompanyId', 'CompanyId', 'integer'),
  (3, 'FromDate', 'FromDate', 'string'),
  (4, 'ToDate', 'ToDate', 'string'),
  (5, 'CustomerId', 'CustomerId', 'integer');

insert into web_report_header values
  (1, 'Invoices by Customer', 'From $fromdate to $todate', 'Invoices $fromdate - $todate',
   'select c.customer_name, i.invoice_no, date_format(i.invoice_date, ''%d/%m/%Y'') invoice_date, i.amount, round(i.amount * 0.075, 4) tax, i.discount, i.remarks, c.customer_id
    from invoice i join customer c on c.customer_id = i.customer_id
    where i.company_id = $companyid and i.invoice_date between str_to_date(''$fromdate'', ''%m/%d/%Y'') and str_to_date(''$todate'', ''%m/%d/%Y'')
    order by c.customer_name, i.invoice_date',
   'customer_name', '3~Invoice,3~Amounts,1~Notes'),
  (2, 'Customer Invoices', 'Customer $customerid, from $fromdate to $todate', 'Customer invoices',
   'select c.customer_name, i.invoice_no, date_format(i.invoice_date, ''%d/%m/%Y'') invoice_date, i.amount
    from invoice i join customer c on c.customer_id = i.customer_id
    where i.company_id = $companyid and i.customer_id = $customerid and i.invoice_date between str_to_date(''$fromdate'', ''%m/%d/%Y'') and str_to_date(''$todate'', ''%m/%d/%Y'')
    order by i.invoice_date',
   '', '');

insert into web_report_filter values
  (1, 1, 1, 'Company', 'ddl', 'select company_id, company_name from company order by company_name', 'company_name', 'company_id', 'CompanyId', 200, 2),
  (2, 1, 1, 'From', 'dtp', '', '', '', 'FromDate', 110, 1),
  (3, 1, 1, 'To', 'dtp', '', '', '', 'ToDate', 110, 1);

insert into web_report_detail (wrd_id, wrd_wrh_id, wrd_field_name, wrd_caption, wrd_field_datatype, wrd_column_width, wrd_display_order,
  wrd_visible, wrd_hide_empty_zero, wrd_currency_symbol, wrd_use_roundoff, wrd_roundoff_decimal, wrd_total_caption) values
  (1, 1, 'customer_name', 'Customer', 'string', 200, 1, 1, 0, 0, 0, 0, 'Total'),
  (2, 1, 'invoice_no', 'Invoice No', 'string', 100, 2, 1, 0, 0, 0, 0, ''),
  (3, 1, 'invoice_date', 'Date', 'string', 100, 3, 1, 0, 0, 0, 0, ''),
  (4, 1, 'remarks', 'Remarks', 'string', 150, 7, 1, 1, 0, 0, 0, ''),
  (5, 1, 'amount', 'Amount', 'double', 120, 4, 1, 0, 1, 1, 2, ''),
  (6, 1, 'tax', 'Tax', 'double', 100, 5, 1, 0, 0, 1, 2, ''),
  (7, 1, 'discount', 'Discount', 'double', 100, 6, 1, 1, 0, 1, 2, ''),
  (8, 1, 'customer_id', 'Customer Id', 'integer', 80, 8, 0, 0, 0, 0, 0, ''),
  (11, 2, 'customer_name', 'Customer', 'string', 200, 1, 1, 0, 0, 0, 0, 'Total'),
  (12, 2, 'invoice_no', 'Invoice No', 'string', 100, 2, 1, 0, 0, 0, 0, ''),
  (13, 2, 'invoice_date', 'Date', 'string', 100, 3, 1, 0, 0, 0, 0, ''),
  (14, 2, 'amount', 'Amount', 'double', 120, 4, 1, 0, 1, 1, 2, '');

insert into web_link_report values
  (1, 1, 1, 2, 'CustomerId', 'customer_id');

insert into web_column_group_header values
  (1, 1, 'Invoice', 3, 1),
  (2, 1, 'Amounts', 2, 2);

insert into web_grid_properties (wgp_id, wgp_wrh_id, wgp_kind, wgp_ref_id, wgp_fore_color, wgp_back_color, wgp_font_bold, wgp_font_italic, wgp_font_strikeout, wgp_tooltip) values
  (1, 1, 'CH', 0, '#FFFFFF', '#2262A5', 1, 0, 0, ''),
  (2, 1, 'CH', 5, '#FFFF00', '#2262A5', 1, 1, 0, ''),
  (3, 1, 'CGH', 0, '#1C4877', '#DCE6F1', 1, 0, 0, ''),
  (4, 1, 'GRP', 0, '#000000', '#C0C0C0', 1, 0, 0, ''),
  (5, 1, 'GRPT', 0, '#1C4877', '#E8EEF7', 1, 0, 0, ''),
  (6, 1, 'RPT', 0, '#FFFFFF', '#1C4877', 1, 0, 0, ''),
  (7, 1, 'RW', 6, '#555555', '', 0, 1, 0, 'Tax at 7.5%'),
  (8, 1, 'CS', 1, '#FF0000', '', 1, 0, 0, 'Over the limit of 5,000'),
  (11, 2, 'CH', 0, '#FFFFFF', '#2262A5', 1, 0, 0, ''),
  (12, 2, 'RPT', 0, '#FFFFFF', '#1C4877', 1, 0, 0, '');

insert into web_conditional_style values
  (1, 1, 'amount', 'amount > 5000', 8);

insert into company values (1, 'Northwind Traders'), (2, 'Contoso Ltd');

insert into customer values (1, 'Alpha Stores'), (2, 'Beta Mart'), (3, 'Gamma Foods');

-- INV-2003's discount was never recorded (null).
insert into invoice (invoice_id, company_id, customer_id, invoice_no, invoice_date, amount, discount, remarks) values
  (1, 1, 1, 'INV-1001', '2026-01-15', 1250.456, 0, ''),
  (2, 1, 1, 'INV-1002', '2026-02-10', 6400.000, 0, ''),
  (3, 1, 2, 'INV-1003', '2026-02-20', 980.125, 0, ''),
  (4, 1, 2, 'INV-1004', '2026-03-05', 2200.500, 0, ''),
  (5, 1, 3, 'INV-1005', '2026-04-12', 15000.000, 0, ''),
  (6, 1, 1, 'INV-1006', '2026-06-01', 310.990, 15.00, 'Late delivery'),
  (7, 2, 2, 'INV-2001', '2026-01-20', 500.000, 0, ''),
  (8, 2, 3, 'INV-2002', '2026-02-14', 7300.750, 0, ''),
  (9, 2, 3, 'INV-2003', '2026-03-30', 120.333, null, '');
