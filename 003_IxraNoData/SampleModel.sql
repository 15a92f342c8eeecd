CREATE TABLE Parent (
    ParentId int NOT NULL PRIMARY KEY,
    ParentData nvarchar(50) NULL
);

CREATE TABLE Sample (
    SampleId int NOT NULL PRIMARY KEY,
    Name nvarchar(50) NOT NULL,
    Data nvarchar(50) NULL,
    ParentId int NULL REFERENCES Parent (ParentId)
);
