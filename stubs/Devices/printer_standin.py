#!/usr/bin/env python3
"""Stand-in for a Composer printer on a serial port (the real device can't be had here).

It opens a pseudo-terminal, prints the path of its serial end on the first line of stdout,
and answers what the firmware updater (019 ComposerFirmwarerObsolete) sends:
  - announces "\\x1B_mka_ready" until a command comes, and again after a firmware update;
  - "\\x1B_mka_version?" -> "\\x1B_mka_version=<hardware>", "?machine" -> "machine is <name>",
    "?version" -> "version is <firmware>";
  - "TalretoBoot2Prod" -> enters the boot loader (babeldue flashes it), then announces ready;
  - "TalretoTFTUpload=<size>" -> "ready for", then takes the display file in packets and
    answers "ready for" after each packet until <size> bytes have come.
Every line it gets and every packet size is logged on stdout; it ends on SIGTERM or after
--lifetime seconds.
"""
import argparse
import os
import pty
import select
import sys
import time
import tty

parser = argparse.ArgumentParser()
parser.add_argument("--hardware", default="MKA-2")
parser.add_argument("--machine", default="Composer A4")
parser.add_argument("--firmware", default="1.0.0")
parser.add_argument("--lifetime", type=float, default=300)
args = parser.parse_args()

master, slave = pty.openpty()
tty.setraw(slave)
print(os.ttyname(slave), flush=True)
os.close(slave)  # the updater opens it by name; the master keeps the pair alive


def log(text):
    print(text, flush=True)


def send(text):
    try:
        os.write(master, (text + "\r\n").encode("ascii"))
    except OSError:
        pass  # nobody holds the serial end just now


announcing = True     # send ready lines until the updater speaks
display_left = 0      # bytes of the display file still to come
buffer = b""
last_ready = 0.0
end = time.time() + args.lifetime

while time.time() < end:
    if announcing and time.time() - last_ready > 0.5:
        send("\x1b_mka_ready")
        last_ready = time.time()
    ready, _, _ = select.select([master], [], [], 0.1)
    if not ready:
        continue
    try:
        data = os.read(master, 4096)
    except OSError:
        time.sleep(0.1)  # the serial end is closed (EIO) until the updater opens it again
        continue
    if display_left > 0:
        taken = min(len(data), display_left)
        display_left -= taken
        log(f"display packet {taken}")
        send("ready for")
        continue
    buffer += data
    while b"\n" in buffer:
        line, buffer = buffer.split(b"\n", 1)
        command = line.decode("ascii", "replace").strip("\r")
        log(f"got {command!r}")
        announcing = False
        if command == "\x1b_mka_version?":
            send("\x1b_mka_version=" + args.hardware)
        elif command == "?machine":
            send("machine is " + args.machine)
        elif command == "?version":
            send("version is " + args.firmware)
        elif command == "TalretoBoot2Prod":
            announcing = True  # boot loader, then the new firmware announces itself
        elif command.startswith("TalretoTFTUpload="):
            display_left = int(command.split("=", 1)[1])
            send("ready for")
