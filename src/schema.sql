-- 排五采集数据.mdb 的表（SQLite）
CREATE TABLE [Proxy] ([HostName] TEXT, [Port] TEXT, [Time] TEXT, [类型] TEXT);
CREATE TABLE [United] ([united_id] TEXT);
CREATE TABLE [TaoBaoNo] ([united_id] TEXT, [号码] TEXT, [倍投数] TEXT, [类型] TEXT);
