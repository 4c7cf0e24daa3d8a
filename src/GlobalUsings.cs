global using ObmeLor.Common;
