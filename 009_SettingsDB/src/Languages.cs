using System;

[Flags]
public enum Languages
{
    English = 1,
    中文 = 2,
}
